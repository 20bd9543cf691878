// Code-behind of the DriveBrowser view (stands in for the missing view).
namespace LorraRex
{
    public partial class DriveBrowser : System.Windows.Controls.UserControl
    {
        public DriveBrowser()
        {
            InitializeComponent();
        }
    }
}
