// The WPF view of the organisation picker (bound to OrgSelectVM).
using System.Windows.Controls;

namespace LorraRex
{
    /// <summary>
    /// Interaction logic for OrgSelect.xaml
    /// </summary>
    public partial class OrgSelect : UserControl
    {
        public OrgSelect()
        {
            InitializeComponent();
        }
    }
}
