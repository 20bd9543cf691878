// The WinForms shell that hosts the WPF OrgSelect view in an ElementHost and links it to its view model.
// Where WPF cannot load (Mono), the form opens without its view (ViewHostForm).

namespace LorraRex
{
    public partial class frmOrgSelect : ViewHostForm
    {
        /// <summary>The view model the view is bound to.</summary>
        public OrgSelectVM DataContext { get; private set; }

        public frmOrgSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form: every command of the view model closes CurrentForm.
        /// </summary>
        public void SetDataContext(OrgSelectVM selectVM)
        {
            DataContext = selectVM;
            selectVM.CurrentForm = this;
            HostView(() => new OrgSelect { DataContext = selectVM });
        }
    }
}
