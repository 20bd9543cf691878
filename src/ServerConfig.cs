// Stands in for the missing licence dialog that asks for the floating licence server's location: OK requests a lease from it.
using System.Drawing;
using System.Windows.Forms;
using wyDay.TF;

namespace LorraRex
{
    public class ServerConfig : Form
    {
        private readonly TurboFloat tf;

        public Label lblMessage;
        public Label lblServer;
        public TextBox txtServer;
        public Label lblPort;
        public TextBox txtPort;
        public Button btnOK;
        public Button btnCancel;

        public ServerConfig(TurboFloat tf)
        {
            this.tf = tf;
            InitializeComponent();
        }

        /// <summary>
        /// OK only once a lease has been obtained. (The TurboFloat stand-in has no call to store the server address.)
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                tf.RequestLease();
                this.DialogResult = DialogResult.OK;
            }
            catch (LeaseExistsException)
            {
                this.DialogResult = DialogResult.OK;
            }
            catch (TurboFloatException ex)
            {
                lblMessage.Text = "Failed to get a lease from the floating license server: " + ex.Message;
            }
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.lblServer = new Label();
            this.txtServer = new TextBox();
            this.lblPort = new Label();
            this.txtPort = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(360, 40);
            this.lblMessage.Text = "Enter the location of the floating license server.";
            // 
            // lblServer
            // 
            this.lblServer.Location = new Point(12, 60);
            this.lblServer.Name = "lblServer";
            this.lblServer.Size = new Size(60, 20);
            this.lblServer.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new Point(78, 57);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new Size(294, 20);
            // 
            // lblPort
            // 
            this.lblPort.Location = new Point(12, 88);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new Size(60, 20);
            this.lblPort.Text = "Port:";
            // 
            // txtPort
            // 
            this.txtPort.Location = new Point(78, 85);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new Size(80, 20);
            this.txtPort.Text = "13";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(216, 118);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 118);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // ServerConfig
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 153);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerConfig";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Floating license server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
