// CopyObjects: copies an embedded supporting doc ("_Object<n>:name")
// from last year's workpaper sheet to this year's, keeping its object name.
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class CopyObjects
    {
        private readonly Worksheet wsFrom;
        private readonly Worksheet wsTo;

        public CopyObjects(Worksheet from, Worksheet to)
        {
            wsFrom = from;
            wsTo = to;
        }

        public void Copy(dynamic cellValue)
        {
            string text = cellValue.ToString();
            string objName = text.IndexOf(":") > -1 ? text.Substring(0, text.IndexOf(":")) : text;
            ((dynamic)wsFrom).OLEObjects(objName).Copy();
            ((dynamic)wsTo).Paste();
            dynamic objects = ((dynamic)wsTo).OLEObjects();
            objects.Item(objects.Count).Name = objName;
        }
    }
}
