// The WPF view of the iFirm ledger picker (bound to LedgerSelectVM).
using System.Windows.Controls;

namespace LorraRex
{
    /// <summary>
    /// Interaction logic for LedgerSelect.xaml
    /// </summary>
    public partial class LedgerSelect : UserControl
    {
        public LedgerSelect()
        {
            InitializeComponent();
        }
    }
}
