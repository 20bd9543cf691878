// Code-behind of the RollForward view (stands in for the missing view).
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
