/*
 * Writes the chosen organisation's name to ClientName on the Workpaper header sheet and its Id to
 * rR_ClientGuid on the inherited hidden sheet.
 */
using System;

namespace LorraRex
{
    public class X_OrgManager_LORLEDOR : X_OrgManager
    {
        public X_OrgManager_LORLEDOR(Action _action) : base(_action)
        {
        }

        public override void SetOrgIDName(Organisation org)
        {
            var ews = new EWSBaseSheet("Workpaper header");
            ews.SetRangeValue(org.Name, "ClientName");
            
            hidden.SetRangeValue(org.Id, "rR_ClientGuid");
        }
    }
}
