// EmbeddedDoc: a file embedded as OLE object "_Object<n>" on a
// workpaper sheet, shown in a Supporting Docs cell as "_Object<n>:<DisplayName>".
using Excel = Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class EmbeddedDoc : BaseSheet
    {
        public string Path { get; set; }
        public Excel.Range Cell { get; set; }
        public string DisplayName { get; set; }

        public EmbeddedDoc(string sheetName) : base(sheetName)
        {
        }

        /// <summary>
        /// Needs WS, Path and Cell set first; the name is the lowest free "_Object&lt;n&gt;", so
        /// with _Object1 and _Object3 present the new object becomes _Object2.
        /// </summary>
        public void SaveToCell()
        {
            dynamic oleObjects = ((dynamic)WS).OLEObjects();
            int n = 1;
            while (ObjectExists(oleObjects, "_Object" + n)) n++;
            // Link: false embeds a copy of the file rather than linking to it, shown as an icon
            // labelled with DisplayName.
            dynamic obj = oleObjects.Add(Filename: Path, Link: false, DisplayAsIcon: true, IconLabel: DisplayName);
            obj.Name = "_Object" + n;
            // The text before the colon is the object name that OpenFile and DeleteFile take.
            Cell.Value2 = "_Object" + n + ":" + DisplayName;
        }

        public void OpenFile(string objName)
        {
            ((dynamic)WS).OLEObjects(objName).Verb(2);    // xlVerbOpen
        }

        public void DeleteFile(string objName)
        {
            ((dynamic)WS).OLEObjects(objName).Delete();
        }

        private static bool ObjectExists(dynamic oleObjects, string name)
        {
            foreach (dynamic o in oleObjects)
                if (o.Name == name) return true;
            return false;
        }
    }
}
