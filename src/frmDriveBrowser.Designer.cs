using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using System.ComponentModel;
using System.Dynamic;
using System.Windows.Controls;
using System.Windows.Media;
using Point = System.Drawing.Point;

namespace LorraRex
{
    partial class frmDriveBrowser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDriveBrowser));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.driveBrowser1 = new LorraRex.DriveBrowser();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.AutoSize = true;
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(706, 546);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.driveBrowser1;
            // 
            // frmDriveBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(706, 546);
            this.ControlBox = false;
            this.AutoSize = true;
            this.Controls.Add(this.elementHost1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmDriveBrowser";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MELRILIX Workpapers";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private DriveBrowser driveBrowser1;
    }

    public class MELRILIX_DriveItem
    {
        public string Id { get; set; }
        public string DriveId { get; set; }
        public string FolderId { get; set; }
        public string ParentPath  { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool IsFolder { get; set; }
        public bool IsFile { get; set; }
        public bool IsSelected { get; set; }
        public int ClientId { get; set; }
        public int? CabinetId { get; set; }
        public string VersionId { get; set; }
    }
}
