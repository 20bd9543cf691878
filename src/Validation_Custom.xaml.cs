// Code-behind of the Validation_Custom view.
namespace LorraRex
{
    public partial class Validation_Custom : System.Windows.Controls.UserControl
    {
        public Validation_Custom()
        {
            InitializeComponent();
        }
    }
}
