/*
 * Static helpers that reach the running Excel instance through AddinModule.CurrentInstance:
 * toggling events and redraw, setting the cursor, turning cell values into numbers, mapping enum
 * values to and from Description text, reading a range as text, and releasing COM references. Most
 * helpers catch exceptions and return 0, false or an empty string instead of throwing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using static LorraRex.Functions;

namespace LorraRex
{
    public static class Functions
    {
        /// <summary>
        /// Events and screen updating are always set together, so turning one back on also turns on
        /// the other.
        /// </summary>
        public static void Events_ScreenUpdating(bool enable)
        {
            _Application xlObj = AddinModule.CurrentInstance.ExcelApp;

            xlObj.EnableEvents = enable;
            xlObj.ScreenUpdating = enable;
        }

        /// <summary>
        /// Returns false only when reading the application or workbook, or running the macro,
        /// throws. When screen updating is on and the active workbook's identifier equals "EWS",
        /// the macro named btnGo is run first.
        /// </summary>
        public static bool AreEventsEnabled()
        {
            try
            {
                _Application xlObj = AddinModule.CurrentInstance.ExcelApp;

                WorkbookIdentifier wbIdent = new WorkbookIdentifier();
                wbIdent.WB = xlObj.ActiveWorkbook;

                if (xlObj.ScreenUpdating == true)
                {
                    if (wbIdent.WbID == "EWS")
                    {
                        xlObj.Run("btnGo");
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Text that is not a whole number gives 0; for example, "12.5" fails TryParse and returns
        /// 0. A null argument throws on ToString, which is caught and also returns 0.
        /// </summary>
        public static int CellValueToInt<T>(T cellVal)
        {
            try { int val = 0; if (!Int32.TryParse(cellVal.ToString(), out val)) { val = 0; } return val; } catch { return 0; }
        }
        /// <summary>
        /// Parsing follows the current culture, so "12.5" gives 12.5 and "abc" gives 0.
        /// </summary>
        public static double CellValueToDouble<T>(T cellVal)
        {
            try { double val = double.Parse(cellVal.ToString()); return val; } catch { return 0; }
        }
        public static decimal CellValueToDecimal<T>(T cellVal)
        {
            try { decimal val = decimal.Parse(cellVal.ToString()); return val; } catch { return 0; }
        }

        public static void ReleaseCOMObject(object obj)
        {
            if (obj != null) Marshal.ReleaseComObject(obj);
        }

        public static void UpdateCursor(bool Wait)
        {
            AddinModule.CurrentInstance.ExcelApp.Cursor = Wait ? XlMousePointer.xlWait : XlMousePointer.xlDefault;
        }

        /// <summary>
        /// Reads the DescriptionAttribute on the enum field named after the value, and falls back
        /// to that name when the field has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            DescriptionAttribute[] attributes =
            value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if (attributes != null && attributes.Any())
                return attributes.First().Description;

            return value.ToString();
        }

        public static T ParseEnum<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// A field with a Description matches only on that text, and a field without one matches on
        /// its name. The first match in declaration order wins.
        /// </summary>
        public static T GetEnumValueFromDescription<T>(string description) where T : Enum
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", nameof(description));
        }

        /// <summary>
        /// An empty cell gives null from Value2, while any failure, such as a missing sheet,
        /// returns an empty string. The finally block releases both COM references after the return
        /// value is built.
        /// </summary>
        public static string GetRangeVal(string sheetName, string rgName)
        {
            Microsoft.Office.Interop.Excel.Worksheet ws = null;
            Range rg = null;

            try
            {
                ws = (Microsoft.Office.Interop.Excel.Worksheet)AddinModule.CurrentInstance.wsWorkpapers.WB.Sheets[sheetName];
                rg = ws.Range[rgName];

                return rg.Value2?.ToString();
            }
            catch { return ""; }
            finally
            {
                if (rg != null) { Marshal.ReleaseComObject(rg); }
                if (ws != null) { Marshal.ReleaseComObject(ws); }
            }

        }
    }
}
