/*
 * Plain data holders for accounting records: a journal header with its lines, a TB_Account code
 * and balance, and a COA_Account entry with GST indicator, type, status and parent. They only hold
 * values, with no validation.
 */
using System;

namespace LorraRex
{
    public class Journal
    {
        public DateTime JnlDate { get; set; }
        public int JnlNumber { get; set; }
        public string JnlRef { get; set; }

        public bool PostJnl { get; set; }
        /// <summary>
        /// Neither constructor sets this, so it stays null until the caller assigns a list.
        /// </summary>
        public System.Collections.Generic.List<JournalLine> JournalLines { get; set; }

        public Journal()
        {
        }

        /// <summary>
        /// postJnl defaults to false, so a journal built without it is not flagged for posting.
        /// </summary>
        public Journal(DateTime jnlDate, int jnlNumber, string jnlRef, bool postJnl = false)
        {
            JnlDate = jnlDate;
            JnlNumber = jnlNumber;
            JnlRef = jnlRef;
            PostJnl = postJnl;
        }
    }

    public class TB_Account
    {
        public string Code { get; set; }
        public decimal Balance { get; set; }

        public TB_Account(string code, decimal balance)
        {
            Code = code;
            Balance = balance;
        }
    }

    public class COA_Account
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public int GSTIndicator { get; set; }
        public string Id { get; set; }              // account ID
        public int Type { get; set; }
        public int Status { get; set; }
        public string ParentId { get; set; }        // If you create sub accounts

        /// <summary>
        /// Optional arguments give empty Id and ParentId and zero Type and Status, so only code,
        /// name and GST indicator are required.
        /// </summary>
        public COA_Account(string code, string name, int gstIndicator, string id = "", int type = 0, int status = 0, string parentId = "")
        {
            Code = code;
            Name = name;
            GSTIndicator = gstIndicator;
            Id = id;
            Type = type;
            Status = status;
            ParentId = parentId;
        }
    }
}
