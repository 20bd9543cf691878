// The error dialog: a modal window with the message and, below it, the details (exception text).
using System.Drawing;
using System.Windows.Forms;

namespace LorraRex
{
    public class ErrorMessage : Form
    {
        public Label lblMessage;
        public TextBox txtDetails;
        public Button btnOK;

        public ErrorMessage(string message, string details = "")
        {
            InitializeComponent();
            lblMessage.Text = message;
            txtDetails.Text = details ?? "";
            // A null or empty details string hides the box, leaving only the message and OK; null
            // is turned into "" just above before it reaches the box.
            txtDetails.Visible = !string.IsNullOrEmpty(details);
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.txtDetails = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(460, 70);
            // 
            // txtDetails
            // 
            this.txtDetails.Location = new Point(12, 88);
            this.txtDetails.Multiline = true;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ScrollBars = ScrollBars.Both;
            this.txtDetails.Size = new Size(460, 120);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(397, 218);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // ErrorMessage
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(484, 253);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.txtDetails);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorMessage";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MELRILIX Workpapers - Error";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
