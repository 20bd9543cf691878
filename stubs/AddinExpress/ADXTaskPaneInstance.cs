// Stands in for the Office custom task pane object (Microsoft.Office.Core.CustomTaskPane) that Add-in Express hands to VisibleStateChange handlers.
namespace AddinExpress.MSO
{
    internal class ADXTaskPaneInstance : Microsoft.Office.Core.CustomTaskPane
    {
        private readonly ADXTaskPane pane;

        public ADXTaskPaneInstance(ADXTaskPane pane)
        {
            this.pane = pane;
        }

        public bool Visible
        {
            get { return pane.Visible; }
            set { pane.Visible = value; }
        }
    }
}
