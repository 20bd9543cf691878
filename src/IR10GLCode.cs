/*
 * Holds an integer box number, a list of string tab IDs and a range name; the constructor gives
 * the name a default and starts the list empty.
 */
using System.Collections.Generic;

namespace LorraRex
{
    public class IR10GLCode
    {
        #region Public Properties

        public int IR10Box { get; set; }
        public List<string> B1TabID { get; set; }
        public string B1Range { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public IR10GLCode()
        {
            B1Range = "PLTabName";
            B1TabID = new List<string>();
        }

        #endregion Public Constructors
    }
}
