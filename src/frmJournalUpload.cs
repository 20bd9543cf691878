/*
 * A Windows Forms shell for the JournalUpload control; SetDataContext binds a JournalUploadVM to
 * the control and gives it this form to close.
 */
using System.Windows.Forms;

namespace LorraRex
{
    public partial class frmJournalUpload : Form
    {
        public frmJournalUpload()
        {
            InitializeComponent();
        }

        public void SetDataContext(JournalUploadVM journalUploadVM)
        {
            this.journalUpload1.DataContext = journalUploadVM;
            journalUploadVM.CurrentForm = this;
        }
    }
}
