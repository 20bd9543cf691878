// The "update available" confirmation: OK installs the new version of the add-in, Cancel leaves it.
using System.Drawing;
using System.Windows.Forms;

namespace LorraRex
{
    public class Messagebox : Form
    {
        public Label lblMessage;
        public Button btnOK;
        public Button btnCancel;

        public Messagebox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each button's DialogResult closes the dialog with that result. Enter chooses Install and
        /// Escape chooses Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(360, 60);
            this.lblMessage.Text = "A new version of MELRILIX Workpapers is available." + System.Environment.NewLine
                + "Close Excel when asked and install it now?";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(216, 80);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "Install";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // Messagebox
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 115);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Messagebox";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Update Available";
            this.ResumeLayout(false);
        }
    }
}
