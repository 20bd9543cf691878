// The Xero organisation picker: shows OrgSelectVM in frmOrgSelect and hands back the choice and the two flags.
using System.Collections.Generic;

namespace LorraRex
{
    public class X_OrgSelector
    {
        public bool AddNewConnection { get; set; }
        public bool DisconnectClient { get; set; }

        public X_OrgSelector()
        {
        }

        public Organisation GetSelectedOrg(List<Organisation> orgs)
        {
            OrgSelectVM orgSelect = new OrgSelectVM(orgs, "Connect to Xero");
            frmOrgSelect frmOrgSelect = new frmOrgSelect();
            frmOrgSelect.SetDataContext(orgSelect);
            frmOrgSelect.ShowDialog();

            AddNewConnection = orgSelect.AddNewConnection;
            DisconnectClient = orgSelect.DisconnectClient;
            return orgSelect.SelectedOrg;
        }
    }
}
