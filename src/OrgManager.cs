using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Documents;
using static LorraRex.Functions;

namespace LorraRex
{
    public class OrgManager
    {
        public EWSBaseSheet hidden { get; set; }

        public Action action { get; set; }

        public OrgManager(Action _action)
        {
            action = _action;
            hidden = new EWSBaseSheet("hidden");
        }

        public string GetSelectedBookGuid(bool keepToken = true)//if we're on the same workbook, we can just import to the currently selected book. If new workbook selected, return "" which will bring up the book selection form.
        {
            var storedBookId = hidden.GetRangeValue("rR_ClientGuid");

            if (storedBookId != ""
                &&
                action != Action.Select) //if the user MUST select a new book, we need to bring up the book selection form
            {
                return storedBookId;
            }

            var org = GetBookFromUserSelection(keepToken);

            if (org != null)
            {
                return org.Id;
            }

            return "";
        }

        public virtual void SetOrgIDName(Organisation org)
        {            
        }

        public Organisation GetSelectedBook(bool keepToken = true)
        {
            string guid = GetSelectedBookGuid(keepToken);

            if(guid != "")
            {
                var connectedBooks = GetBooks();

                Organisation orgResult = connectedBooks.Find(b => b.Id == guid);

                if (orgResult == null)
                {
                    throw new InvalidOperationException("Organisation not connected");
                }

                SetOrgIDName(orgResult);

                return orgResult;
            }

            return null;
        }

        protected virtual Organisation GetBookFromUserSelection(bool keepToken = true)
        {
            return new Organisation("", "", "");
        }

        protected virtual List<Organisation> GetBooks()
        {
            return new List<Organisation>();
        }
    }
}
