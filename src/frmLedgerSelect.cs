// Stands in for the missing WinForms shell that hosts the WPF LedgerSelect view in an ElementHost and links it to its view model.
using System.Windows.Forms;

namespace LorraRex
{
    public partial class frmLedgerSelect : Form
    {
        public frmLedgerSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form: every command of the view model closes CurrentForm.
        /// </summary>
        public void SetDataContext(LedgerSelectVM selectVM)
        {
            this.ledgerSelect1.DataContext = selectVM;
            selectVM.CurrentForm = this;
        }
    }
}
