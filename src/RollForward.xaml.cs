// Code-behind of the RollForward view.
namespace LorraRex
{
    public partial class RollForward : System.Windows.Controls.UserControl
    {
        public RollForward()
        {
            InitializeComponent();
        }
    }
}
