// The base of the workbook ribbons (MELRILIXRibbon, LORLEDORRibbon): shared state and the LorraRex tab's visibility.
namespace LorraRex
{
    public abstract class BaseRibbon
    {
        public BaseWorkbook wsWorkpapers;
        public bool ribbonEnabled;
        public string sheetName;
        public SheetData sheetData;
        public EWSBaseSheet Setup;

        /// <summary>
        /// Overrides can add side effects to this setter, but code that writes the public field
        /// ribbonEnabled directly skips them.
        /// </summary>
        public virtual bool RibbonEnabled
        {
            get { return ribbonEnabled; }
            set { ribbonEnabled = value; }
        }

        /// <summary>
        /// Reads and writes the single LorraRex tab on the current add-in instance, so every ribbon
        /// shares one visibility setting.
        /// </summary>
        public bool TabVisible
        {
            get { return AddinModule.CurrentInstance.tabLorraRex.Visible; }
            set { AddinModule.CurrentInstance.tabLorraRex.Visible = value; }
        }

        /// <summary>
        /// The virtual members below do nothing, return false or return an empty string unless a
        /// derived ribbon overrides them.
        /// </summary>
        public virtual void CheckRibbon(string sheetName = "")
        {
        }

        public virtual void UpdateRibbon()
        {
        }

        public virtual void DisableRibbon()
        {
        }

        public virtual bool ShouldCreateJournalButtonBeEnabled(string OptionID)
        {
            return false;
        }

        public virtual string GetCurrentJournalOption(int journalType)
        {
            return "";
        }
    }
}
