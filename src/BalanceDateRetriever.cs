/*
 * Reads a period-end date from named ranges in the workbook and turns Excel's string form into a
 * DateTime. One method reads the Workbench layout and the other reads the Workpaper Header layout.
 */
using System;
using static LorraRex.Functions;

namespace LorraRex
{
    static class BalanceDateRetriever
    {
        public static DateTime GetBalanceDate_EWS()
        {
            String balanceDateExcelFormat = null;
            EWSBaseSheet wbSheet = new EWSBaseSheet("Workbench");

            if (wbSheet.CheckIfRangeExists("PeriodEndDate"))
            {
                balanceDateExcelFormat = wbSheet.GetRangeValue("PeriodEndDate");
            }

            // The PeriodEndDate range wins whenever it exists and holds text. BalanceDate is read
            // only when that range is missing or its value is null or empty.
            if (balanceDateExcelFormat == null || balanceDateExcelFormat == "")
            {
                balanceDateExcelFormat = wbSheet.GetRangeValue("BalanceDate");
            }

            return DateConverter.GetDateFromExcelString(balanceDateExcelFormat);
        }

        public static DateTime GetBalanceDate_LORLEDOR()
        {
            EWSBaseSheet HeaderSheet = new EWSBaseSheet("Workpaper Header");

            return DateConverter.GetDateFromExcelString(HeaderSheet.GetRangeValue("balancedate"));
        }


    }
}
