// The journal line read from a journal sheet row (Base_Jnl_Upload.ExtractJournalLine).
using System.Collections.Generic;

namespace LorraRex
{
    public class JournalLine
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        /// <summary>
        /// Amount and TaxAmount are decimal, so sums of money keep exact cents.
        /// </summary>
        public decimal Amount { get; set; }
        public string Narration { get; set; }
        public string TaxCode { get; set; }
        public decimal TaxAmount { get; set; }
        /// <summary>
        /// The constructor leaves Trackings null, so code must assign a list before adding to it or
        /// reading it.
        /// </summary>
        public List<Tracking> Trackings { get; set; }

        public JournalLine()
        {
        }
    }
}
