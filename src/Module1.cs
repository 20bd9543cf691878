using System;

namespace LorraRex
{
    public class CSVColumns
    {
        public CSVColumns(Microsoft.Office.Interop.Excel.Worksheet ws)
        {
            Cols = ws.Columns;
        }

        ~CSVColumns()
        {
            if (Cols != null)
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Cols);
        }

        private Microsoft.Office.Interop.Excel.Range Cols { get; set; }

        public void CopyColumns(int fromCol, int toCol)
        {
            Microsoft.Office.Interop.Excel.Range fromColumn = null;
            Microsoft.Office.Interop.Excel.Range toColumn = null;

            try
            {
                fromColumn = Cols[fromCol] as dynamic;
                toColumn = Cols[toCol] as dynamic;
                fromColumn.Copy(toColumn);
            }
            finally
            {
                if (fromColumn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(fromColumn);
                if (toColumn != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(toColumn);
            }
        }

        public void InsertColumns(int ColBefore, int NoOfCols)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[ColBefore] as dynamic;
                for (int i = 1; i <= NoOfCols; i++)
                {
                    Column.Insert(Microsoft.Office.Interop.Excel.XlInsertShiftDirection.xlShiftToRight);
                }
            }
            finally
            {
                if (!(Column == null))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }

        public void DeleteColumns<T>(T ColRef)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[ColRef] as dynamic;
                Column.Delete();
            }
            finally
            {
                if (!(Column == null))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }

        public void SetColumnFormat(int colRef, string format)
        {
            Microsoft.Office.Interop.Excel.Range Column = null;

            try
            {
                Column = Cols[colRef] as dynamic;
                Column.NumberFormat = format;
            }
            catch (Exception e)
            {
                ErrorLog elog = new ErrorLog(e);
            }
            finally
            {
                if (Column != null)
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Column);
            }
        }
    }

    public static class ButtonRetrieval
    {
        public static AddinExpress.MSO.ADXRibbonButton GetButtonFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string btnName)
        {
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonButton)
                    {
                        AddinExpress.MSO.ADXRibbonButton rButton = ctrl as AddinExpress.MSO.ADXRibbonButton;
                        if (rButton.Id == btnName)
                            return rButton;
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonBox)
                    {
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl btnCtrl in ctrl.AsRibbonBox.Controls)
                        {
                            if (btnCtrl is AddinExpress.MSO.ADXRibbonButton)
                            {
                                AddinExpress.MSO.ADXRibbonButton rButton = btnCtrl as AddinExpress.MSO.ADXRibbonButton;
                                if (rButton.Id == btnName)
                                    return rButton;
                            }
                        }
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonSplitButton)
                    {
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl splitBtns in ctrl.AsRibbonSplitButton.Controls)
                        {
                            foreach (AddinExpress.MSO.ADXRibbonButton rBtn in (splitBtns as AddinExpress.MSO.ADXRibbonMenu).AsRibbonMenu.Controls)
                            {
                                if (rBtn.Id == btnName)
                                    return rBtn;
                            }
                        }
                    }
                }
            }

            return null;
        }

        public static AddinExpress.MSO.ADXRibbonSplitButton GetSplitButtonFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string btnName)
        {
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonSplitButton)
                    {
                        AddinExpress.MSO.ADXRibbonSplitButton rButton = ctrl as AddinExpress.MSO.ADXRibbonSplitButton;
                        if (rButton.Id == btnName)
                            return rButton;
                    }
                }
            }

            return null;
        }

        public static AddinExpress.MSO.ADXRibbonDropDown GetDropDownFromRibbon(AddinExpress.MSO.ADXRibbonTab tab, string ddName)
        {
            foreach (AddinExpress.MSO.ADXRibbonGroup group in AddinModule.CurrentInstance.tabLorraRex.Controls)
            {
                foreach (AddinExpress.MSO.ADXRibbonCustomControl ctrl in group.Controls)
                {
                    if (ctrl is AddinExpress.MSO.ADXRibbonBox)
                    {
                        foreach (AddinExpress.MSO.ADXRibbonCustomControl btnCtrl in ctrl.AsRibbonBox.Controls)
                        {
                            if (btnCtrl is AddinExpress.MSO.ADXRibbonDropDown)
                            {
                                AddinExpress.MSO.ADXRibbonDropDown rDD = btnCtrl as AddinExpress.MSO.ADXRibbonDropDown;
                                if (rDD.Id == ddName)
                                    return rDD;
                            }
                        }
                    }
                    else if (ctrl is AddinExpress.MSO.ADXRibbonDropDown)
                    {
                        AddinExpress.MSO.ADXRibbonDropDown rDD = ctrl as AddinExpress.MSO.ADXRibbonDropDown;
                        if (rDD.Id == ddName)
                            return rDD;
                    }
                }
            }

            return null;
        }
    }
}
