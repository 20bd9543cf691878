// SharepointDriveFinder: the document library (drive) of a SharePoint
// site, by the name in Setup!rSharepointDrive, else the site's default drive.
using Microsoft.Graph;
using System.Threading.Tasks;

namespace LorraRex
{
    public class SharepointDriveFinder
    {
        public GraphServiceClient GraphClient { get; set; }
        public string SiteID { get; set; }
        public SharepointDriveFinder(GraphServiceClient graphClient, string siteID)
        {
            GraphClient = graphClient;
            SiteID = siteID;
        }
        public async Task<string> GetDriveID()
        {
            var driveName = GetDriveNameFromSetup();
            if (driveName != "")
            {
                var drives = await GraphClient.Sites[SiteID].Drives.GetAsync();
                if (drives?.Value != null)
                {
                    foreach (var drive in drives.Value)
                    {
                        if (drive.Name == driveName)
                            return drive.Id;
                    }
                }
            }
            var defaultDrive = await GraphClient.Sites[SiteID].Drive.GetAsync();
            return defaultDrive.Id;
        }
        private string GetDriveNameFromSetup()
        {
            EWSBaseSheet setupSheet = new EWSBaseSheet("Setup");
            return setupSheet.GetRangeValue("rSharepointDrive");
        }
    }
}
