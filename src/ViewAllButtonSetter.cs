namespace LorraRex
{
    public class ViewAllButtonSetter
    {
        /// <summary>
        /// Handles the setting of the view all Supporting Doc button
        /// Sets the caption to read View All (n)
        /// where n is the total number of supporting hyperlinks for the sheet
        ///  Sets the button to be disabled if n=0
        /// </summary>
        public void SetViewAllButton(string sheetName, AddinExpress.MSO.ADXRibbonButton btnViewAll)
        {
            // Set defaults
            btnViewAll.Caption = "View All";
            btnViewAll.Enabled = false;
            if (AddinModule.CurrentInstance.wsWorkpapers.CheckIfSheetExists("Supporting Docs"))
            {
                // Now check the Supporting Docs sheet to count documents in the Doc Bank
                var sd = new SupportingDocsSheet("Supporting Docs");
                var viewallCount = sd.GetCountOfHyperlinksForSheet(sheetName);
                btnViewAll.Enabled = (viewallCount > 0);
                if (viewallCount > 0)
                {
                    btnViewAll.Caption = $"View All ({viewallCount.ToString()})";
                }
            }
        }
    }
}
