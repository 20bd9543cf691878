/*
 * Holds a listed document's name, path, cell address and checked state, and picks an image
 * resource path for it. SetIcon maps the extension after the last dot in Name to an icon, falling
 * back to a globe icon when nothing matched and Path contains "http".
 */
using System;

namespace LorraRex
{
    public class SupportingDoc
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Icon { get; set; }
        public string CellAddress { get; set; }

        public bool IsChecked { get; set; }


        public void SetIcon()
        {
            // Only the text from the last dot counts, lower-cased: "Q1.Final.XLSX" yields ".xlsx"
            // and the spreadsheet icon.
            var dot = Name.LastIndexOf(".");
            if (dot > -1)
            {
                switch (Name.Substring(dot).ToLower())
                {
                    case ".doc":
                    case ".dot":
                    case ".docm":
                    case ".docx":
                        { Icon = "/MELRILIX Workpapers;component/Images/word.png"; break; }
                    case ".xls":
                    case ".csv":
                    case ".xlsm":
                    case ".xlsx":
                    case ".xlsb":
                        { Icon = "/MELRILIX Workpapers;component/Images/excel.png"; break; }
                    case ".pdf":
                        { Icon = "/MELRILIX Workpapers;component/Images/pdf.png"; break; }
                    case ".txt":
                        { Icon = "/MELRILIX Workpapers;component/Images/txtfiles.png"; break; }
                    default:
                        break;
                }
            }
            // Unmatched extensions leave Icon unchanged; Path is read only when Icon is still
            // null, and the "http" match is case-sensitive.
            if (Icon == null && Path.IndexOf("http") > -1)
            {
                Icon = "/MELRILIX Workpapers;component/Images/earth-globe.png";
            }

        }
    }
}
