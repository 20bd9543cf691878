// Stands in for the missing WinForms shell that hosts the WPF OrgSelect view in an ElementHost and links it to its view model.
using System.Windows.Forms;

namespace LorraRex
{
    public partial class frmOrgSelect : Form
    {
        public frmOrgSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form: every command of the view model closes CurrentForm.
        /// </summary>
        public void SetDataContext(OrgSelectVM selectVM)
        {
            this.orgSelect1.DataContext = selectVM;
            selectVM.CurrentForm = this;
        }
    }
}
