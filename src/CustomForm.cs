// Stands in for the missing CustomForm: the WinForms host of the "add custom workpaper" dialog; SetDataContext binds it to a CustomVM.
using System.Windows.Forms;

namespace LorraRex
{
    public class CustomForm : Form
    {
        public CustomVM DataContext { get; private set; }

        public CustomForm()
        {
            this.Text = "MELRILIX Workpapers";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(534, 450);
        }

        public void SetDataContext(CustomVM vm)
        {
            DataContext = vm;
            vm.CurrentForm = this;
        }
    }
}
