/*
 * Builds a chart-of-accounts worksheet in Excel from general-ledger data. PopulateCOA clears the
 * "COA" sheet and writes one row per account from row 2. It then sorts those rows by account-code
 * prefix and suffix, and fills in trial-balance amounts for the balance date and for one year
 * earlier. The account and trial-balance lists come from virtual methods that return empty lists
 * here, so a subclass must supply the data. ImportGLData and RefreshGLData are also empty hooks.
 * Every COM Range and Sort object obtained is released in a finally block.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
    /// <summary>
    /// Shared base for importers: holds the Excel application, the balance date and the COA sheet
    /// wrapper that the populate, sort and match steps all write through.
    /// </summary>
    public  class Base_ImportGL
    {
        public _Application ExcelApp { get; set; }
        public DateTime BalanceDate { get; set; }
        public EWSBaseSheet COA { get; set; }
        /// <summary>
        /// Must be assigned before SetOrgName_COA is called, since that method reads its Name.
        /// </summary>
        public Organisation org { get; set; }
        public OrgManager orgManager { get; set; }
        /// <summary>
        /// Forces TLS 1.2 for later web requests, takes Excel from the running add-in instance and
        /// requires a real balance date. An unset date shows a dialog and then throws, so no
        /// instance is ever built without one.
        /// </summary>
        public Base_ImportGL(DateTime balanceDate)
        {
           
            // ServicePointManager is process-wide, so this affects every later
            // HttpWebRequest-based call in the add-in, not just this importer.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;      
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
         
            BalanceDate = balanceDate;
            // default(DateTime) is 1 January 0001, the value of a date that was never set.
            if (BalanceDate == default(DateTime))
            {
                ErrorMessage errorMessage = new ErrorMessage("The balance date field is blank.  Enter a balance date and try again.", "");
                errorMessage.ShowDialog();
                throw new Exception("The balancedate field is blank.");
            }

            // Created only after the date check passes.
            COA = new EWSBaseSheet("COA");
        }

        /// <summary>
        /// Does nothing in the base class; keepToken is not read here.
        /// </summary>
        public virtual void ImportGLData(bool keepToken=true)
        {
           
               return;
        }
        public virtual void RefreshGLData()
        {
               return;
        }
        /// <summary>
        /// Writes the organisation name into A1, the row PopulateCOA leaves free. PopulateCOA
        /// clears every cell first, so this must run after it if the name is to remain.
        /// </summary>
        public void SetOrgName_COA()
        {
           COA.SetRangeValue<string>(org.Name, "A1");
        }
        /// <summary>
        /// Order matters: the accounts are written, then sorted, and only then matched to balances.
        /// Matching finds rows by code, so it works on the sorted layout.
        /// </summary>
        public void PopulateCOA()
        {
            /// This method takes the CoA as a list of COA_Account objects and writes it to the COA worksheet.
            /// The CoA will also contain its TB balances.
            Microsoft.Office.Interop.Excel.Range rng = null;
            Microsoft.Office.Interop.Excel.Range COAColumns = null;
            Microsoft.Office.Interop.Excel.Range prevUsedCell = null;
            Microsoft.Office.Interop.Excel.Range lastUsedCell = null;
            Microsoft.Office.Interop.Excel.Range cellRange = null;


            try
            {
                // Called with the default empty organisation id.
                List<COA_Account> accounts = GetCOA_Accounts();

                COAColumns = COA.WS.Cells;
                // Clears all cells, including A1 and any balances from an earlier run.
                COAColumns.Clear();
                //set the column's range
                // col 1=A,2=B,3=C,4=D,5=E,6=F,7=G,8=H,9=I, 10=J,11=K,12=L,13=M,14=N
                object[,] COAColumn = new object[accounts.Count, 7];
                int i = 0;
                foreach (COA_Account acc in accounts)
                {
                    int j = 0;
                    // The leading apostrophe makes Excel store the code as text, so a code such as
                    // 0100 keeps its leading zero.
                    COAColumn[i, j] = string.Format("'{0}", acc.Code);
                    j++;
                    COAColumn[i, j] = acc.Name;
                    j++;
                    COAColumn[i, j] = 0;//set default value 0 for start month amount
                    j++;
                    j++;
                    COAColumn[i, j] = 0;//set default value 0 for end month amount
                    j++;
                    j++;
                    COAColumn[i, j] = acc.GSTIndicator;

                    i++;
                }
                // Data starts on row 2. For example, with 3 accounts i ends at 3, so the block
                // spans A2:G4 and matches the 3x7 array.
                prevUsedCell = COAColumns[2, 1];
                lastUsedCell = COAColumns[i + 1, 7];
                cellRange = COA.WS.Range[prevUsedCell, lastUsedCell];
                cellRange.Value2 = COAColumn;
                ArrangeCOA();
                List<TB_Account> tB_Accounts =GetTB_Accounts(BalanceDate);
                // true writes to column C, for the balance date.
                MatchTrialBalanceToAccounts(tB_Accounts, true);
                DateTime lastyearenddate = BalanceDate.AddYears(-1);
                // The comparison balance is one year before the balance date. For example,
                // 30/06/2024 gives 30/06/2023, which is written to column E.
                tB_Accounts = GetTB_Accounts(lastyearenddate);
                MatchTrialBalanceToAccounts(tB_Accounts, false);

            }
            finally
            {
                // Releases the COM wrappers so Excel does not keep references to them.
                if (rng != null) { Marshal.ReleaseComObject(rng); }
                if (COAColumns != null) { Marshal.ReleaseComObject(COAColumns); }
                if (prevUsedCell != null) { Marshal.ReleaseComObject(prevUsedCell); }
                if (lastUsedCell != null) { Marshal.ReleaseComObject(lastUsedCell); }
                if (cellRange != null) { Marshal.ReleaseComObject(cellRange); }

            }

        }
      
        /// <summary>
        /// Returns an empty list here; a subclass supplies the real chart of accounts.
        /// </summary>
        public virtual List<COA_Account> GetCOA_Accounts(string organisationID = "")
        {
            return new List<COA_Account>();
        }
        public virtual List<TB_Account> GetTB_Accounts(DateTime asAtDate)
        {
            return new List<TB_Account>();
        }
        /// <summary>
        /// For each trial-balance entry, finds its row by searching column A for the code and
        /// writes the balance into column 3 (this year) or column 5 (last year). Codes with no
        /// matching row, meaning a result of 0 or less, are skipped.
        /// </summary>
        public void MatchTrialBalanceToAccounts(List<TB_Account> tB_Accounts, bool thisYear )
        {
            /// This method takes the Trial Balance as a list of TB_Account objects and the
            /// month, matches them to the relevant accounts in the COABalances worksheet
            /// and then sets the agreed amounts.
            Microsoft.Office.Interop.Excel.Range rng = null;
            Microsoft.Office.Interop.Excel.Range COAColumns = null;
            try
            {
                COAColumns = COA.WS.Cells;

                foreach (var acc in tB_Accounts)
                {
                    int month = thisYear ? 3 : 5;
                    // Entries without a code cannot be matched to a row.
                    if (acc.Code == null)//if a gl account do not have code.SO no need to process;
                        continue;
                    double rowToInsert = COA.GetRowNumberForValue<string>("A:A", acc.Code);
                    if (rowToInsert > 0)
                    {
                            rng = COAColumns[rowToInsert, month];
                            rng.Value2 = acc.Balance;
                        // Releases each cell inside the loop and sets rng to null, so the finally
                        // block does not release it a second time.
                        if (rng != null) { Marshal.ReleaseComObject(rng); rng = null; }
                    }
                }
            }
            finally
            {
                if (rng != null) { Marshal.ReleaseComObject(rng); }
                if (COAColumns != null) { Marshal.ReleaseComObject(COAColumns); }
            }
        }
        /// <summary>
        /// Inserts two helper columns before A, so the codes move to column C. Each code's prefix
        /// and suffix go into A and B, the sheet is sorted on those two keys, and the helper
        /// columns are then deleted to restore the original layout.
        /// </summary>
        public void ArrangeCOA()
        {
            /// This method iterates the entries in the COA sheet and gets the prefixes and suffixes of the 
            /// different accounts.  This is used so that the accounts are then sorted by prefix first, and then suffix.
            Microsoft.Office.Interop.Excel.Range rng = null;
            Microsoft.Office.Interop.Excel.Range firstAccountCellInRange = null;
            Microsoft.Office.Interop.Excel.Range lastAccountCellInRange = null;
            Microsoft.Office.Interop.Excel.Range CoaSortingRange = null;
            Microsoft.Office.Interop.Excel.Range accountPrefixSortByCell = null;
            Microsoft.Office.Interop.Excel.Range accountSuffixSortByCell = null;
            Microsoft.Office.Interop.Excel.Range destinationRange = null;
            Microsoft.Office.Interop.Excel.Sort sort = null;


            try
            {
                //Insert two columns
                COA.InsertCols<string>("A:B");
                // Column A holds the codes before the two-column insert, so they now sit in column
                // 3.
                int accountCodePosition = 3;
                //Get the last used row reference in the account code column
                double lastCOArow = COA.GetLastUsedRowInRange("", 0, accountCodePosition);


                //Prepare to save the Account Prefixes and Suffixes as a cellrange collection 
                object[,] COAPrefixSuffixRange = new object[(int)lastCOArow - 1, 2];
                int i = 0;

                //Loop through the rows of the column and retrieve the account codes and split them into prefixes and suffixes
                for (int row = 2; row <= lastCOArow; row++)
                {
                    rng = COA.WS.Cells[row, accountCodePosition];

                    // Because the code was written as text, Value2 returns a string here.
                    string accountCode = rng.Value2;
                    //Split Account Code
                    string prefix = GetAccountPrefixFromAccountCode(accountCode);
                    string suffix = GetAccountSuffixFromAccountCode(accountCode);

                    // A row with no code leaves both helper cells empty, but i still advances so
                    // later rows stay aligned with their sheet rows.
                    if (accountCode != null)
                    {
                        int j = 0;
                        COAPrefixSuffixRange[i, j] = prefix; j++;
                        // A code with no separator gets suffix "0". With "/" as the separator, 200
                        // (suffix 0) therefore sorts before 200/1.
                        COAPrefixSuffixRange[i, j] = suffix == string.Empty ? "0" : suffix; j++;
                    }
                    i++;
                    if (rng != null) { Marshal.ReleaseComObject(rng); rng = null; }
                }

                firstAccountCellInRange = COA.WS.Cells[2, 1];
                lastAccountCellInRange = COA.WS.Cells[lastCOArow, 2];
                CoaSortingRange = COA.WS.Range[firstAccountCellInRange, lastAccountCellInRange];
                CoaSortingRange.Value2 = COAPrefixSuffixRange;

                //Sort the entire worksheet by the prefix and the suffix
                accountPrefixSortByCell = COA.WS.Range[string.Format("A2:A{0}", lastCOArow)];
                accountSuffixSortByCell = COA.WS.Range[string.Format("B2:B{0}", lastCOArow)];
                // The sorted block runs from A to Z, so each row's data moves with its keys.
                destinationRange = COA.WS.Range[string.Format("A2:z{0}", lastCOArow)];
                sort = COA.WS.Sort;
                sort.SortFields.Clear();
                // xlSortTextAsNumbers compares numeric text as numbers, so 90 sorts before 100
                // even though both are stored as text.
                sort.SortFields.Add(accountPrefixSortByCell, XlSortOn.xlSortOnValues, XlSortOrder.xlAscending, Type.Missing,
                    XlSortDataOption.xlSortTextAsNumbers);
                sort.SortFields.Add(accountSuffixSortByCell, XlSortOn.xlSortOnValues, XlSortOrder.xlAscending, Type.Missing,
                    XlSortDataOption.xlSortTextAsNumbers);
                sort.SetRange(destinationRange);
                sort.SortMethod = XlSortMethod.xlPinYin;
                sort.Apply();
                //Remove the separator columns

                COA.DeleteCols<string>("A:B");
            }
            finally
            {
                if (rng != null) { Marshal.ReleaseComObject(rng); }
                if (firstAccountCellInRange != null) { Marshal.ReleaseComObject(firstAccountCellInRange); }
                if (lastAccountCellInRange != null) { Marshal.ReleaseComObject(lastAccountCellInRange); }
                if (CoaSortingRange != null) { Marshal.ReleaseComObject(CoaSortingRange); }
                if (accountPrefixSortByCell != null) { Marshal.ReleaseComObject(accountPrefixSortByCell); }
                if (accountSuffixSortByCell != null) { Marshal.ReleaseComObject(accountSuffixSortByCell); }
                if (destinationRange != null) { Marshal.ReleaseComObject(destinationRange); }
                if (sort != null) { Marshal.ReleaseComObject(sort); }
            }
        }


        /// <summary>
        /// Returns the text before the first separator, or the whole code if there is no separator
        /// or it sits at position 0. For example, 200/1 gives 200 and /5 gives /5. A null code
        /// throws inside the try and returns null.
        /// </summary>
        public string GetAccountPrefixFromAccountCode(string AccountCode)
        {
           /// Returns the prefix from an account code. 
            try
            {
                string sep = GetAccountCodeSeparator();
                int sepPos = AccountCode.IndexOf(sep);
                string prefix = string.Empty;
                if (sepPos > 0)
                {
                    prefix = AccountCode.Substring(0, sepPos);
                }
                else
                {
                    prefix = AccountCode;
                }
                return prefix;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns everything after the first separator: 200/1 gives 1 and 200/1/2 gives 1/2. With
        /// no separator, or on any exception, it returns an empty string.
        /// </summary>
        public string GetAccountSuffixFromAccountCode(string AccountCode)
        {
            /// Returns the suffix from an account code.
            try
            {
                string sep = GetAccountCodeSeparator();
                int sepPos = AccountCode.IndexOf(sep);
                string suffix = string.Empty;
                if (sepPos > 0)
                {
                    int length = AccountCode.Length - sepPos - 1;
                    int startIndex = sepPos + 1;
                    suffix = AccountCode.Substring(startIndex, length);
                }
                return suffix;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the "Separator" value from the Setup sheet and falls back to "/" when the value is
        /// empty or reading it throws. It is called once per prefix lookup and once per suffix
        /// lookup, so ArrangeCOA reads the Setup sheet twice per row.
        /// </summary>
        public string GetAccountCodeSeparator()
        {
            try
            {
                EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");  
               string separationToken = setupSheet.GetRangeValue("Separator");
                if (separationToken == "")
                {
                    return  "/";
                }

                return separationToken;
            }
            catch
            {
                return "/";
            }

        }

        /// <summary>
        /// Runs the workbook macro InsertFormulasA1 only when a sheet named A1 exists, and always
        /// runs insertformulasB1 afterwards.
        /// </summary>
        public void InsertFormulas()
        {
            if (((EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers).CheckIfSheetExists("A1"))
            {
                ExcelApp.Run("InsertFormulasA1");
            }

            ExcelApp.Run("insertformulasB1");
        }

    }
}
