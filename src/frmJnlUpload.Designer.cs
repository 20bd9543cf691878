namespace LorraRex
{
    partial class frmJnlUpload
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblFrom = new System.Windows.Forms.Label();
            this.lblTo = new System.Windows.Forms.Label();
            this.CboFrom = new System.Windows.Forms.ComboBox();
            this.CboTo = new System.Windows.Forms.ComboBox();
            this.cmdOk = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblFrom
            // 
            this.lblFrom.AutoSize = true;
            this.lblFrom.Location = new System.Drawing.Point(12, 15);
            this.lblFrom.Name = "lblFrom";
            this.lblFrom.Size = new System.Drawing.Size(70, 13);
            this.lblFrom.TabIndex = 0;
            this.lblFrom.Text = "From journal";
            // 
            // CboFrom
            // 
            this.CboFrom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CboFrom.Location = new System.Drawing.Point(100, 12);
            this.CboFrom.Name = "CboFrom";
            this.CboFrom.Size = new System.Drawing.Size(100, 21);
            this.CboFrom.TabIndex = 1;
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(12, 45);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(60, 13);
            this.lblTo.TabIndex = 2;
            this.lblTo.Text = "To journal";
            // 
            // CboTo
            // 
            this.CboTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CboTo.Location = new System.Drawing.Point(100, 42);
            this.CboTo.Name = "CboTo";
            this.CboTo.Size = new System.Drawing.Size(100, 21);
            this.CboTo.TabIndex = 3;
            // 
            // cmdOk
            // 
            this.cmdOk.Location = new System.Drawing.Point(44, 80);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 23);
            this.cmdOk.TabIndex = 4;
            this.cmdOk.Text = "OK";
            this.cmdOk.UseVisualStyleBackColor = true;
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(125, 80);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 5;
            this.cmdCancel.Text = "Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // frmJnlUpload
            // 
            this.AcceptButton = this.cmdOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(214, 115);
            this.Controls.Add(this.lblFrom);
            this.Controls.Add(this.CboFrom);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.CboTo);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.cmdCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmJnlUpload";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Upload Journals";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Label lblTo;
        protected System.Windows.Forms.ComboBox CboFrom;
        protected System.Windows.Forms.ComboBox CboTo;
        protected System.Windows.Forms.Button cmdOk;
        protected System.Windows.Forms.Button cmdCancel;
    }
}
