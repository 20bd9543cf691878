/*
 * Decides whether an Excel workbook belongs to this add-in, records which remote file it maps to,
 * and posts that file's status to a workpaper endpoint. isDVWorkbook and HasWorkpaperCardId set
 * the shared static fileID and hasCardId. SyncStatus later reads them to choose its payload, so
 * one of them must run first. Callers set fileStatus and StatusUpdatedDate before syncing.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public static class DV_Workbook
    {
        private static string statusUpdatedDate;

        public static int fileID {get; set; }

        public static EnumSheetStatus fileStatus { get; set; }
        public static iFirmConnect connect { get; set; }
        public static bool hasCardId { get; set; }

        /// <summary>
        /// The setter stores the result of DateConverter.Get_ISO8601_DateStringFromExcelString, so
        /// the getter returns the converted text rather than what was assigned.
        /// </summary>
        public static string StatusUpdatedDate
        {
            get
            {
                return statusUpdatedDate;
            }
            set
            {
                statusUpdatedDate = DateConverter.Get_ISO8601_DateStringFromExcelString(value);
            }
        }

        public static bool isDVWorkbook(Workbook wb)
        {
            var workbookPath = wb.FullName;
            // HasiFirmSiteURLCell also unhides the riFIrmSite rows as a side effect. If either
            // test fails, the workpaper card id route is tried instead.
            if (workbookPath.IndexOf($@"Documents Sync\Files") > -1 && HasiFirmSiteURLCell()) {
                // Parent is the folder holding the workbook, and its name is parsed as the file
                // id: Documents Sync\Files\1234\Book.xlsx gives 1234.
                var di = new System.IO.DirectoryInfo(workbookPath);
                var parent = di.Parent;
                var path = parent.Name;
                int fileId;
                // A non-numeric folder name returns false without trying the card id.
                if (Int32.TryParse(path,out fileId))
                {
                    fileID = fileId;
                    hasCardId = false;
                    return true;
                }
            } else if (HasWorkpaperCardId())
            {
                return true;
            }
            return false;
        }

        public static bool HasWorkpaperCardId()
        {
            // An empty, non-numeric or zero workpaperCardId on the Hidden sheet returns false and
            // leaves fileID and hasCardId unchanged.
            var ws = new BaseSheet("Hidden");
            if (ws.CheckIfRangeExists("workpaperCardId"))
            {
                string workpaperId = ws.GetRangeValue("workpaperCardId");
                if (workpaperId != "")
                {
                    int workPaperInt = 0;
                    // TryParse leaves workPaperInt at 0 on failure, so the zero test below also
                    // rejects text that won't parse.
                    Int32.TryParse(workpaperId, out workPaperInt);
                    if (workPaperInt != 0)
                    {
                        fileID = workPaperInt;
                        hasCardId = true;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Update the workpaper's status in Inside
        /// </summary>
        public static void SyncStatus()
        {
            if (HasiFirmSiteURLCell())
            {
                // A new connection is built per sync, and its constructor may show a sign-in
                // dialog when no access token is saved.
                connect = new iFirmConnect(true);
                string body ="";

                // A card id is sent as Id and a folder id as FileId, with StatusId as the enum's
                // integer. Example: {"FileId":1234,"StatusId":2,"StatusUpdatedDate": "…"}.
                if (hasCardId)
                {
                    body = $@"{{""Id"":{fileID},""StatusId"":{(int)fileStatus},""StatusUpdatedDate"": ""{StatusUpdatedDate}""}}";
                } else {
                    body = $@"{{""FileId"":{fileID},""StatusId"":{(int)fileStatus},""StatusUpdatedDate"": ""{StatusUpdatedDate}""}}";
                }
                connect.PostData("inside/api/WorkpaperIntegration/UpdateWorkpaper", body);
            }
        }

        /// <summary>
        /// Returns true only when the Setup sheet has an iFirmSiteURL range, and then also calls
        /// HideShowRows on riFIrmSite with both flags false.
        /// </summary>
        public static bool HasiFirmSiteURLCell()
        {
            var ws = new BaseSheet("Setup");
            if (ws.CheckIfRangeExists("iFirmSiteURL"))
            {
                ws.HideShowRows("riFIrmSite", false, false);
                return true;
            }
            return false;
        }
    }
}
