/*
 * Hosts the WPF Notes view inside a Windows Forms control and binds it to the add-in's single
 * shared NotesVM, so the pane shows that shared state.
 */
using System.Windows.Forms;
using System.Windows.Threading;

namespace LorraRex
{
    public partial class ucNotes : UserControl
    {

        public ucNotes()
        {
            InitializeComponent();
            NotesVM notes = AddinModule.CurrentInstance.notesVM;
            notes1.DataContext = notes;
        }
    }
}
