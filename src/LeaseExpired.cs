// The licence dialog shown when the floating lease ends: Retry requests a new lease, Cancel stays not activated.
using System.Drawing;
using System.Windows.Forms;
using wyDay.TF;

namespace LorraRex
{
    public class LeaseExpired : Form
    {
        /// <summary>
        /// A license instance supplied by the caller, which Retry uses to request a new lease.
        /// </summary>
        private readonly TurboFloat tf;

        public Label lblMessage;
        public Button btnRetry;
        public Button btnCancel;

        public LeaseExpired(TurboFloat tf)
        {
            this.tf = tf;
            InitializeComponent();
        }

        /// <summary>
        /// OK only once a lease has been obtained.
        /// </summary>
        private void btnRetry_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the modal dialog with OK, and only once a lease is held.
            // An existing lease counts as success. Any other license error keeps the dialog open
            // and shows the reason in the label.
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

        /// <summary>
        /// btnRetry has no DialogResult of its own, so its click handler decides when the dialog
        /// closes. Enter triggers Retry and Escape triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.btnRetry = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new Point(12, 12);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new Size(360, 60);
            this.lblMessage.Text = "The lease from the floating license server has ended. Retry to get a new lease, or cancel to run MELRILIX Workpapers not activated.";
            // 
            // btnRetry
            // 
            this.btnRetry.Location = new Point(216, 80);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(75, 23);
            this.btnRetry.Text = "Retry";
            this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(297, 80);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // LeaseExpired
            // 
            this.AcceptButton = this.btnRetry;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 115);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnRetry);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LeaseExpired";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "License lease expired";
            this.ResumeLayout(false);
        }
    }
}
