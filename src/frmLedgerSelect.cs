// The WinForms shell that hosts the WPF LedgerSelect view in an ElementHost and links it to its view model.
// Where WPF cannot load (Mono), the form opens without its view (ViewHostForm).

namespace LorraRex
{
    public partial class frmLedgerSelect : ViewHostForm
    {
        /// <summary>The view model the view is bound to.</summary>
        public LedgerSelectVM DataContext { get; private set; }

        public frmLedgerSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form: every command of the view model closes CurrentForm.
        /// </summary>
        public void SetDataContext(LedgerSelectVM selectVM)
        {
            DataContext = selectVM;
            selectVM.CurrentForm = this;
            HostView(() => new LedgerSelect { DataContext = selectVM });
        }
    }
}
