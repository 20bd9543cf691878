/*
 * Looks up the Microsoft Graph ID of a SharePoint site. The site name is read from the
 * "rSharepointSite" range on the Setup sheet: a named site is found by Graph search, and a blank
 * name falls back to the tenant's root site.
 */
using Microsoft.Graph;
using Microsoft.Graph.Drives.Item.Items.Item.CreateUploadSession;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LorraRex
{
    public class SharepointSiteFinder
    {
        public GraphServiceClient GraphClient { get; set; }
        public SharepointSiteFinder(GraphServiceClient graphClient)
        {
            GraphClient = graphClient;
        }
        public async Task<string> GetSiteID(bool isSuiteFiles = false)
        {
            var siteName = GetSiteNameFromSetup();
            string siteID = "";
            // A blank setup name with isSuiteFiles true searches for "SuiteFiles" instead of using
            // the root site.
            if (siteName == "" & isSuiteFiles){
                siteName = "SuiteFiles";
            }
            if (siteName != "")
            {
                siteID = await GetSiteIDFromSiteName(siteName);
            }
            else
            {
                siteID = await GetSiteIDFromRootSite();
            }

            return siteID;

        }
        private string GetSiteNameFromSetup()
        {
            EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
            return setupSheet.GetRangeValue("rSharepointSite");
        }
        private async Task<string> GetSiteIDFromSiteName(string siteName)
        {
            
            var sites = await GraphClient.Sites.GetAsync(requestConfiguration =>
            {
                requestConfiguration.QueryParameters.Search = siteName;
            });

            if (sites?.Value != null && sites.Value.Count > 0)
            {
                // The search also finds names that only contain siteName, so an exact name comes first.
                var site = sites.Value.FirstOrDefault(s => string.Equals(s.Name, siteName, StringComparison.OrdinalIgnoreCase) || string.Equals(s.DisplayName, siteName, StringComparison.OrdinalIgnoreCase));
                // Example: a search for "HR" that returns "HR Team" and then "HR" picks "HR"; if
                // no name matches exactly, the first result is used.
                return (site ?? sites.Value[0]).Id;
            }
            else
            {
                // No search results give an empty ID, which GetSiteID returns as is.
                return "";
            }
        }
        private async Task<string> GetSiteIDFromRootSite()
        {
            // The "root" key addresses the tenant's root site without a search.
            var rootSite = await GraphClient.Sites["root"].GetAsync();
            return rootSite.Id;
        }

    }
}
