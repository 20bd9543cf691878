/*
 * The task-pane host of the validation points pane: hosts the WPF RedFlags view
 * inside a Windows Forms control and binds it to the add-in's single shared RedFlagVM
 * (same form as ucNotes).
 */
using System.Windows.Forms;

namespace LorraRex
{
    public partial class ucRedFlags : UserControl
    {

        public ucRedFlags()
        {
            InitializeComponent();
            RedFlagVM vm = AddinModule.CurrentInstance.redFlagVM;
            redFlags1.DataContext = vm;
        }
    }
}
