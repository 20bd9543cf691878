/*
 * Rolls the Workbench forward without the macro. It copies client name, entity type and IRD number
 * from last year's Workbench, then reapplies the entity type, which may add sheet A2t. Finally it
 * copies GST status between the Hidden sheets.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using static LorraRex.ExcelFunctions;


namespace LorraRex
{
    internal class RollForwardWorkbench : RollForwardSheet
    {
        public RollForwardWorkbench(Workbook ty, Workbook ly, int ly_Version, string sheetName)
            : base(ty, ly, ly_Version, sheetName)
        { }

        public override void RollForwardSheetData()
        {
            Worksheet wsLY = null;
            Worksheet wsTY = null;
            Worksheet wsLYHidden = null;
            Worksheet wsTYHidden = null;

            try
            {
                // Each copy logs and swallows its own errors. Only a failed sheet lookup or
                // entity-type update stops the later steps, and that failure is recorded in
                // ErrorMessage.
                wsLY = WB_LY.Sheets["Workbench"];
                wsTY = WB_TY.Sheets["Workbench"];

                CopyValuesBetweenWorkbooks(wsLY, wsTY, "ClientName");
                CopyValuesBetweenWorkbooks(wsLY, wsTY, "qEntityType");

                // The entity type is read back after the copy and passed to UpdateEntityType. Only
                // the exact text Trust also adds sheet A2t.
                WorkBenchSheet wsWorkBench = new WorkBenchSheet("WorkBench");
                string entityType = wsWorkBench.GetRangeValue("qEntityType");
                wsWorkBench.UpdateEntityType(entityType);

                if (entityType == "Trust")
                {
                    AddinModule.CurrentInstance.wsWorkpapers.AddSheet("A2t", string.Empty);
                }

                CopyValuesBetweenWorkbooks(wsLY, wsTY, "IRDNo");

                wsLYHidden = WB_LY.Sheets["Hidden"];
                wsTYHidden = WB_TY.Sheets["Hidden"];

                CopyValuesBetweenWorkbooks(wsLYHidden, wsTYHidden, "gstStatus");

            }
            catch (Exception ex)
            {
                ErrorMessage = "Workbench: " + ex.Message;
            }
            finally
            {
                if (wsLY != null)
                    Marshal.ReleaseComObject(wsLY);

                if (wsTY != null)
                    Marshal.ReleaseComObject(wsTY);

                if (wsLYHidden != null)
                    Marshal.ReleaseComObject(wsLYHidden);

                if (wsTYHidden != null)
                    Marshal.ReleaseComObject(wsTYHidden);
            }

        }

    }
}
