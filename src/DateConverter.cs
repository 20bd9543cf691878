// The date converter: reads a date from a cell's text (an Excel date serial or a date string).
using System;
using System.Globalization;

namespace LorraRex
{
    public static class DateConverter
    {
        /// <summary>
        /// "45107" (Excel serial) or "30/06/2023" (date text) → the date; a blank text gives no date (default); anything else throws.
        /// </summary>
        public static DateTime GetDateFromExcelString(string excelDate)
        {
            if (string.IsNullOrEmpty(excelDate))
                return default(DateTime);
            double serial;
            if (double.TryParse(excelDate, out serial))
                return DateTime.FromOADate(serial);
            return DateTime.Parse(excelDate);
        }

        public static string GetDateStringFromExcelString(string excelDate)
        {
            if (string.IsNullOrEmpty(excelDate))
                return "";
            return GetDateFromExcelString(excelDate).ToString("dd/MM/yyyy");
        }

        public static string Get_ISO8601_DateStringFromExcelString(string excelDate)
        {
            if (string.IsNullOrEmpty(excelDate))
                return "";
            return GetDateFromExcelString(excelDate).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
