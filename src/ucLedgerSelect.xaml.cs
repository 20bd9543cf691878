/*
 * Loads the markup for a control holding two combo boxes; their shared selection handler does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace LorraRex
{
    /// <summary>
    /// Interaction logic for ucLedgerSelect.xaml
    /// </summary>
    public partial class ucLedgerSelect : UserControl
    {
        public ucLedgerSelect()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
