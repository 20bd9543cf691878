/*
 * Holds one Excel workbook COM object and the identifier read from its custom document properties.
 * Assigning a workbook releases the previous one, reads the "wbID" property, derives the trial
 * flag from it and raises WBChanged, so listeners always see a matching workbook and ID. Custom
 * properties are read and updated by walking the 1-based COM collection and releasing each item as
 * it goes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    /* Encapsulate the Excel workbook object in a class
     * Stores the melrilix Workbook ID and indicates if this file is a Trial version
     * Implements an event WBChanged to inform any attached classes that the wb object has changed.
     */
    public class WorkbookIdentifier
    {
        private Excel.Workbook wb;
        public event ChangedEventHandler WBChanged;
        ~WorkbookIdentifier()
        {
            // The finalizer releases the last workbook held, since nothing else frees it once this
            // object is collected.
            if (wb != null) Marshal.ReleaseComObject(wb);
        }
        public Excel.Workbook WB 
        { 
            get { return wb; }
            set
            {
                if (wb != null) Marshal.ReleaseComObject(wb);
                wb = value;
                // Every workbook assignment therefore also sets isTrial and notifies listeners.
                WbID = ReadDocumentProperty("wbID");
            }

        }
        private string wbID;
        public string WbID 
        { 
            get { return wbID; }
            set 
            { 
                wbID = value; 
                // The test is a case-sensitive substring match: "ABC-Trial-01" sets the flag,
                // "trial" does not.
                isTrial = (value.IndexOf("Trial") > -1);
                OnWBChanged(EventArgs.Empty);
            }
        }
        public bool isTrial;
        protected virtual void OnWBChanged(EventArgs e)
        {
            if (WBChanged != null)
                WBChanged(this, e);
        }

        private string ReadDocumentProperty(string propertyName)
        {
            Microsoft.Office.Core.DocumentProperties objProps = null;
            try
            {
                objProps = (Microsoft.Office.Core.DocumentProperties)WB.CustomDocumentProperties;
                // Each property object is released before moving on, whether or not its name
                // matches.
                for (int i = 1; i <= objProps.Count; i++)
                {
                    var wbProp = objProps[i];
                    if (wbProp.Name == propertyName)
                    {
                        string value = wbProp.Value.ToString();
                        Marshal.ReleaseComObject(wbProp);
                        return value;
                    }
                    if (wbProp != null)
                    {
                        Marshal.ReleaseComObject(wbProp);
                    }
                }
                // A missing property yields an empty ID, which leaves isTrial false.
                return String.Empty;
            }
            finally
            {
                if (objProps != null)
                {
                    Marshal.ReleaseComObject(objProps);
                }

            }
         }
        //Update the value of an existing custom property in the workbook
        public void SetDocumentProperty(string propertyName, string newValue)
        {
            Microsoft.Office.Core.DocumentProperties objProps = null;
            try
            {
                objProps = (Microsoft.Office.Core.DocumentProperties)WB.CustomDocumentProperties;
                // Only a property that already exists is changed; an unknown name leaves the
                // workbook as it is.
                for (int i = 1; i <= objProps.Count; i++)
                {
                    var wbProp = objProps[i];
                    if (wbProp.Name == propertyName)
                    {
                        wbProp.Value = newValue;
                    }
                    if (wbProp != null)
                    {
                        Marshal.ReleaseComObject(wbProp);
                    }
                }
            }
            finally
            {
                if (objProps != null)
                {
                    Marshal.ReleaseComObject(objProps);
                }
            }
        }
    }
}
