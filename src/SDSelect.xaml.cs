// Code-behind of the SDSelect view.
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
