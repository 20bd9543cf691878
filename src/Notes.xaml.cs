namespace LorraRex
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for Notes.xaml
    /// </summary>
    public partial class Notes : System.Windows.Controls.UserControl
    {
        // Default constructor
        public Notes()
        {

            InitializeComponent();
        }

    }
}
