// CustomForm: the WinForms "add custom workpaper" dialog; SetDataContext binds it to a CustomVM.
// The user chooses a blank sheet, a sheet imported from an open workbook, or a link; Add passes the choice to CustomVM.Add.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorraRex
{
    public class CustomForm : Form
    {
        /// <summary>
        /// Set only by SetDataContext, and btnAdd_Click writes to it, so SetDataContext must run
        /// before the dialog is shown.
        /// </summary>
        public CustomVM DataContext { get; private set; }

        public Label lblSection;
        public RadioButton rbBlank;
        public RadioButton rbImport;
        public RadioButton rbLink;
        public Label lblTabName;
        public TextBox txtTabName;
        public Label lblTitle;
        public TextBox txtTitle;
        public Label lblSource;
        public TextBox txtSource;
        public Button btnAdd;
        public Button btnCancel;

        public CustomForm()
        {
            InitializeComponent();
        }

        public void SetDataContext(CustomVM vm)
        {
            DataContext = vm;
            vm.CurrentForm = this;
            lblSection.Text = "Add a custom workpaper to " + vm.Section;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // Link is checked first, then Import; Blank is the fallback, and rbBlank starts
            // checked.
            DataContext.ItemType = rbLink.Checked ? "Link" : rbImport.Checked ? "Import" : "Blank";
            DataContext.TabName = txtTabName.Text.Trim();
            DataContext.Title = txtTitle.Text.Trim();
            DataContext.Source = txtSource.Text.Trim();
            DataContext.LinkType = DataContext.Source.StartsWith("http") || !DataContext.Source.Contains("\\") && !DataContext.Source.Contains("/") ? "Web" : "File";
            try
            {
                // Only a result of 1 closes the dialog with OK; any other result, or an exception,
                // leaves it open for another try.
                if (DataContext.Add() == 1)
                    this.DialogResult = DialogResult.OK;
            }
            catch (Exception)
            {
                // the item's own AddNow has shown and logged the error
            }
        }

        private void InitializeComponent()
        {
            this.lblSection = new Label();
            this.rbBlank = new RadioButton();
            this.rbImport = new RadioButton();
            this.rbLink = new RadioButton();
            this.lblTabName = new Label();
            this.txtTabName = new TextBox();
            this.lblTitle = new Label();
            this.txtTitle = new TextBox();
            this.lblSource = new Label();
            this.txtSource = new TextBox();
            this.btnAdd = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblSection
            // 
            this.lblSection.Location = new Point(12, 12);
            this.lblSection.Name = "lblSection";
            this.lblSection.Size = new Size(400, 20);
            // 
            // rbBlank, rbImport, rbLink
            // 
            this.rbBlank.Checked = true;
            this.rbBlank.Location = new Point(12, 40);
            this.rbBlank.Name = "rbBlank";
            this.rbBlank.Size = new Size(120, 20);
            this.rbBlank.Text = "Blank sheet";
            this.rbImport.Location = new Point(140, 40);
            this.rbImport.Name = "rbImport";
            this.rbImport.Size = new Size(120, 20);
            this.rbImport.Text = "Import sheet";
            this.rbLink.Location = new Point(268, 40);
            this.rbLink.Name = "rbLink";
            this.rbLink.Size = new Size(120, 20);
            this.rbLink.Text = "Link";
            // 
            // lblTabName, txtTabName
            // 
            this.lblTabName.Location = new Point(12, 72);
            this.lblTabName.Name = "lblTabName";
            this.lblTabName.Size = new Size(120, 20);
            this.lblTabName.Text = "Tab name / link id";
            this.txtTabName.Location = new Point(140, 70);
            this.txtTabName.Name = "txtTabName";
            this.txtTabName.Size = new Size(272, 20);
            // 
            // lblTitle, txtTitle
            // 
            this.lblTitle.Location = new Point(12, 102);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(120, 20);
            this.lblTitle.Text = "Title";
            this.txtTitle.Location = new Point(140, 100);
            this.txtTitle.Name = "txtTitle";
            this.txtTitle.Size = new Size(272, 20);
            // 
            // lblSource, txtSource
            // 
            this.lblSource.Location = new Point(12, 132);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new Size(120, 20);
            this.lblSource.Text = "Book!Sheet / address";
            this.txtSource.Location = new Point(140, 130);
            this.txtSource.Name = "txtSource";
            this.txtSource.Size = new Size(272, 20);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new Point(256, 166);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(337, 166);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // CustomForm
            // 
            this.AcceptButton = this.btnAdd;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(424, 201);
            this.Controls.AddRange(new Control[] { this.lblSection, this.rbBlank, this.rbImport, this.rbLink, this.lblTabName, this.txtTabName,
                this.lblTitle, this.txtTitle, this.lblSource, this.txtSource, this.btnAdd, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MELRILIX Workpapers";
            this.ResumeLayout(false);
        }
    }
}
