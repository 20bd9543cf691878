/*
 * The task-pane host of the supporting docs pane: hosts the WPF SupportingDocs view
 * inside a Windows Forms control and binds it to the add-in's single shared SupportingDocsVM
 * (same form as ucNotes).
 */
using System.Windows.Forms;

namespace LorraRex
{
    public partial class ucSupportingDocs : UserControl
    {

        public ucSupportingDocs()
        {
            InitializeComponent();
            SupportingDocsVM vm = AddinModule.CurrentInstance.supportingDocsVM;
            supportingDocs1.DataContext = vm;
        }
    }
}
