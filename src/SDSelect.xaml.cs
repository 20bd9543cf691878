// Code-behind of the SDSelect view (stands in for the missing view).
namespace LorraRex
{
    public partial class SDSelect : System.Windows.Controls.UserControl
    {
        public SDSelect()
        {
            InitializeComponent();
        }
    }
}
