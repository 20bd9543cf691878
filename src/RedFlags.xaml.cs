/*
 * Code-behind for the validation-question view. Its only logic marks a list item as selected when
 * it takes keyboard focus, so commands that read the selected item act on the one the user tabbed
 * into.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Office.Interop.Excel;
using System.Windows.Controls.Primitives;

namespace LorraRex
{
    //Interaction logic for RedFlags.xaml
    public partial class RedFlags : System.Windows.Controls.UserControl
    {
        public RedFlags()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a ListBoxItem, or the cast throws.
        /// </summary>
        protected void SelectCurrentItem(object sender, KeyboardFocusChangedEventArgs e)
        {
            //Sets selection of the current item when the item gets the keyboard focus
            ListBoxItem lbItem = (ListBoxItem)sender;
            lbItem.IsSelected = true;
        }
    }
}
