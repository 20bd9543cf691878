/*
 * Code-behind for the supporting-documents list: whenever the selection in ListBox1 changes, the
 * list scrolls so the newly selected item comes into view.
 */
using System.Windows.Controls;
using LorraRex;

namespace LorraRex
{
    /// <summary>
    /// Interaction logic for SupportingDocs.xaml
    /// </summary>
    public partial class SupportingDocs : UserControl
    {
        public SupportingDocs()
        {
            InitializeComponent();
        }

        private void ListBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox1.ScrollIntoView(ListBox1.SelectedItem);
        }
    }
}
