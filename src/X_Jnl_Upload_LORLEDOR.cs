/*
 * Uploads journals through the X_Jnl_Upload base, passing the sheet name and journal range on
 * unchanged. Only SetOrgManager is replaced, to use an X_OrgManager_LORLEDOR for journal uploads.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System.Windows;


namespace LorraRex
{
    public class X_Jnl_Upload_LORLEDOR : X_Jnl_Upload
    {
        public X_Jnl_Upload_LORLEDOR(string sheetName, int jnlFrom, int jnlTo) : base(sheetName, jnlFrom, jnlTo)
        {
        }

        public override void SetOrgManager()
        {
            orgManager = new X_OrgManager_LORLEDOR(Action.JournalUpload);
        }
    }

}
