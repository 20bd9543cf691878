// Code-behind of the DriveBrowser view.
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
