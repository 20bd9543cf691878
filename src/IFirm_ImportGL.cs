/*
 * Fetches a ledger's accounts from a remote ledger endpoint and writes them onto the COA sheet,
 * then runs workbook macros or recalculates. ImportGLData asks the user to pick a ledger through
 * LedgerManager, which saves its id. RefreshGLData reuses the id saved on the hidden sheet. Both
 * pass through ImportLedger and PopulateCOA with screen updating off, and restore it in finally.
 * Errors are shown in a dialog; a web error includes the response body and HTTP status when the
 * server answered.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace LorraRex
{
    public class IFirm_ImportGL
    {
        public IFirm_ImportGL()
        {
            // The LedgerManager constructor opens a connection that may prompt for sign-in, so
            // creating this class can show a dialog.
            ledgerManager = new LedgerManager();
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        /// <summary>
        /// Supplies both the ledger choice and the connection ImportLedger uses for its request.
        /// </summary>
        public virtual LedgerManager ledgerManager { get; set; }
        public _Application ExcelApp { get; set; }

        public void ImportGLData()
        {
            try
            {
                Functions.Events_ScreenUpdating(false);

                // Null means the user closed the picker without choosing, and nothing is imported.
                var selectedLedger=this.ledgerManager.GetSelectedLedger();
                if (selectedLedger != null)
                {
                    var ledger = ImportLedger(selectedLedger.id.ToString());
                    if (ledger != null)
                    {
                        // InsertFormulas runs only after PopulateCOA has written the new rows, so
                        // the macros see the fresh data.
                        PopulateCOA(ledger);
                        InsertFormulas();
                    }
                }
            }
            catch(WebException wex)
            {
                // When the server answered, its response body becomes the message. With no
                // response, for example a connection failure, the exception text is used and the
                // status part stays empty.
                var msg = wex.Response != null ? new StreamReader(wex.Response.GetResponseStream()).ReadToEnd() : wex.Message;
                var code = wex.Response != null ? $"Results = {(int)((HttpWebResponse)wex.Response).StatusCode}" : "";

                var errormsg = new ErrorMessage($"An error has occurred while trying to import data from iFirm.  Status code: {code}, error: {msg}. \r\n \r\n{ErrorMessages.ContactSupport}", wex.ToString());
                errormsg.ShowDialog();
                // On import, web errors are logged as well as shown.
                new ErrorLog(wex, false);               
            }
            catch (Exception ex)
            {
                var errormsg = new ErrorMessage($"An error has occurred while trying to import data from iFirm.  {ErrorMessages.ContactSupport}", ex.ToString());
                errormsg.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        public void RefreshGLData()
        {
            try
            {
                Functions.Events_ScreenUpdating(false);

                // The id saved on the hidden sheet is sent as it stands, with no prompt. A server
                // reply of Invalid ID provided for ledger is handled in the catch below.
                var ledgerId=ledgerManager.GetSavedLedgerId();
                var ledger = ImportLedger(ledgerId);
                PopulateCOA(ledger);

                var bs = new BaseSheet("COA");
                // PopulateCOA left x in A1, and refresh replaces it with -1. CalculateFull then
                // forces a full recalculation of all open workbooks. Unlike import, refresh runs
                // no macros.
                bs.SetRangeValue<string>("-1", "A1");

                this.ExcelApp.CalculateFull();
            }
            catch (WebException wex)
            {
                var msg = wex.Response != null ? new StreamReader(wex.Response.GetResponseStream()).ReadToEnd() : wex.Message;
                // A bad-ledger reply is replaced with advice to re-run ImportGLData, and any other
                // web error gets the status code and body. Web errors on refresh are shown but not
                // logged.
                if (msg.Contains("Invalid ID provided for ledger"))
                {
                    msg = $"An error has occurred while trying to refresh data from iFirm. The selected ledger id is not valid.  Try selecting the ledger again by clicking the ImportGLData button";
                } else
                {
                    var code = wex.Response != null ? $"{(int)((HttpWebResponse)wex.Response).StatusCode}" : "";
                    msg = $"An error has occurred while trying to import GL data from iFirm.  Status code: {code}, error: {msg}. \r\n \r\n{ErrorMessages.ContactSupport}";
                }

                var errormsg = new ErrorMessage(msg, wex.ToString());
                errormsg.ShowDialog();
            }
            catch (Exception ex)
            {
                var errormsg = new ErrorMessage($"An error has occurred while trying to refresh data from iFirm. {ErrorMessages.ContactSupport}", ex.ToString());
                errormsg.ShowDialog();
                new ErrorLog(ex, false);
            }
            finally
            {
                Functions.Events_ScreenUpdating(true);
            }
        }

        /// <summary>
        /// Sends a GET with the id appended to the query string and copies each element of the
        /// reply's data array, in order, into a LedgerAccount. The explicit JToken casts for
        /// balance, quantity and their last-year fields throw when a field is missing or null,
        /// which aborts the whole import through the caller's catch. The string fields simply
        /// become null.
        /// </summary>
        public List<LedgerAccount> ImportLedger(string ledgerID)
        {
            var accounts = new List<LedgerAccount>();
            dynamic jsonObj = JsonConvert.DeserializeObject(this.ledgerManager.connect.GetData($"ledgers/api/WorkPaperIntegration/ledgerchartofaccounts?ledgerId={ledgerID}"));
            // An empty data array yields an empty list.
            foreach (JObject content in jsonObj.data)
            {
                var accountCode = (string)content["accountCode"];
                var description = (string)content["description"];
                var balance = (decimal)content["balance"];
                var quantity = (int)content["quantity"];
                var lastYearBalance = (decimal)content["lastYearBalance"];
                var lastYearQuantity = (int)content["lastYearQuantity"];
                var gstType = (string)content["gstType"];
                var account = new LedgerAccount { accountCode = accountCode, description = description, balance = balance, quantity = quantity, lastYearBalance = lastYearBalance, lastYearQuantity = lastYearQuantity, gstType = gstType };
                accounts.Add(account);
            }
            return accounts;
        }

        /// <summary>
        /// Clears every cell on COA and builds a two-dimensional array with one row per account and
        /// seven columns. It assigns the array to a range starting at A2 in a single Value2 write
        /// instead of one COM call per cell, then sets A1 to x.
        /// </summary>
        public void PopulateCOA(List<LedgerAccount> accounts)
        {
            Range topLeftRange = null;
            Range ws_Cells = null;
            Range rng = null;
            Range bottomRightRange = null;
            Range leftRange = null;

            try
            {
                var ws = new BaseSheet("COA");
                ws_Cells = ws.WS.Cells;
                ws_Cells.Clear();

                var data = new object[accounts.Count, 7];
                var i = 0;
                foreach (var account in accounts)
                {
                    var j = 0;
                    // The leading apostrophe makes Excel store the code as text, so a code such as
                    // 0100 keeps its leading zero.
                    data[i, j] = $"'{account.accountCode}";j++;
                    data[i, j] = account.description; j++;
                    data[i, j] = account.balance; j++;
                    data[i, j] = account.quantity; j++;
                    data[i, j] = account.lastYearBalance; j++;
                    data[i, j] = account.lastYearQuantity; j++;
                    data[i, j] = account.gstType;
                    i++;
                }

                // Data starts at row 2, leaving A1 for the value written below. With 3 accounts, i
                // ends at 3, so the target is A2:G4, matching the 3×7 array.
                topLeftRange = ws_Cells[2, 1]; //A2
                bottomRightRange = ws_Cells[i + 1, 7];
                leftRange = ws.WS.Range[topLeftRange, bottomRightRange];
                leftRange.Value2 = data;
                ws.SetRangeValue<string>("x", "A1");
            }
            finally  
            {
                //clean up stuff
                if (rng != null)
                {
                    // Each Range wrapper is released explicitly, so its COM reference is dropped
                    // now rather than at garbage collection.
                    Marshal.ReleaseComObject(rng);
                }
                if (ws_Cells != null)
                {
                    Marshal.ReleaseComObject(ws_Cells);
                }
                if (topLeftRange != null)
                {
                    Marshal.ReleaseComObject(topLeftRange);
                }
                if (bottomRightRange != null)
                {
                    Marshal.ReleaseComObject(bottomRightRange);
                }
                if (leftRange != null)
                {
                    Marshal.ReleaseComObject(leftRange);
                }
            }
        }

        /// <summary>
        /// Runs workbook macros by name through Excel: InsertFormulasA1 only when an A1 sheet
        /// exists, then insertformulasB1 in every case.
        /// </summary>
        public virtual void InsertFormulas()
        {
            // The explicit cast throws InvalidCastException if wsWorkpapers is not an
            // EWSWorkpapers.
            var ws_Workpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers; 

            if (ws_Workpapers.CheckIfSheetExists("A1"))
            {
                AddinModule.CurrentInstance.ExcelApp.Run("InsertFormulasA1");
            }
            AddinModule.CurrentInstance.ExcelApp.Run("insertformulasB1");

        }
    }
}
