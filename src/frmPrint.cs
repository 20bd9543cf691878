// Stands in for the missing "Print All Sheets" dialog; only its declared members so far (printing is filled in by the EWS work).
using System.Drawing;
using System.Windows.Forms;

namespace LorraRex
{
    public class frmPrint : Form
    {
        public Label lblMessage;
        public Button btnCancel;

        public frmPrint()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(360, 40);
            this.lblMessage.Text = "Prints all visible sheets in this workbook.";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 60);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Close";
            // 
            // frmPrint
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 95);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPrint";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Print All Sheets";
            this.ResumeLayout(false);
        }
    }
}
