/*
 * Prompts for a reviewer password and checks it against the per-level passwords held in named
 * ranges on the Setup sheet. The constructor stores the minimum level and builds the prompt text.
 * OK then tries levels from 3 down to that minimum and records the first match in LevelUnlocked
 * before closing.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Net.Http.Headers;
using System.Windows.Forms;
using Name = Microsoft.Office.Interop.Excel.Name;

namespace LorraRex
{
    /// <summary>
    /// Asks for a reviewer password and records the highest review level that the entered password unlocks.
    /// <para>Usage: frmReviewerPassword frm = new frmReviewerPassword(minimumLevel);</para>
    /// <para>frm.ShowDialog();</para>
    /// <para>LevelUnlocked holds the unlocked level, or 0 when no level was unlocked.</para>
    /// </summary>
    public partial class frmReviewerPassword : Form
    {
        /// <summary>
        /// The lowest level that may satisfy the prompt; levels below it are never tried.
        /// </summary>
        public int MinimumLevel { get; set; }
        /// <summary>
        /// Set to 0 at the start of each OK click and stays 0 unless a password matched, so callers
        /// read 0 as no access.
        /// </summary>
        public int LevelUnlocked { get; set; }
        public EWSBaseSheet Setup { get; set; }
        public frmReviewerPassword(int minimumLevelRequired)
        {
            InitializeComponent();
            this.MinimumLevel = minimumLevelRequired;
            Setup = new EWSBaseSheet( "Setup" );
            SetInstructionText();
        }

        public void SetInstructionText()
        {
            string instructText = "";
            // if only the Level 3 password is set then ask for the reviewer password without a level
            if (GetPassword( 1 )== "" && GetPassword( 2 ) == ""
                && GetPassword( 3 ) != "")
            {
                instructText = "The reviewer password is required to change" + Environment.NewLine
                    + "this setting";
            }
            else if (MinimumLevel == 3)
            {
                instructText = "The Level 3 reviewer password is required to" + Environment.NewLine
                    + "change this setting"; 
            }
            else
            {
                instructText = $"The Level {MinimumLevel} (or above) reviewer password is" 
                    + Environment.NewLine + "required  to change this setting";
            }
            this.lblInstruct.Text = instructText;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            LevelUnlocked = 0;
            string enteredPassword = txtPassword.Text;
            // Because the loop counts down, the highest matching level wins. For example, with
            // MinimumLevel 1 and text equal to the L2 password, it checks 3, then 2, and stops
            // with LevelUnlocked 2.
            for (int i = 3; i >= MinimumLevel; i--)
            {
                string password = GetPassword(i);
                // Empty level 1 and level 2 passwords are skipped so they cannot match. Level 3 is
                // compared even when its stored value is empty: an unset Setup password leaves level 3 open,
                // and View Setup is the only way to reach the very-hidden Setup sheet where it is set.
                if (password != "" || i == 3)
                {
                    if (enteredPassword == password)
                    {
                        LevelUnlocked = i;
                        this.Close();
                        break;
                    }
                }
            }
            // Also reached when MinimumLevel is above 3, since the loop then never runs.
            if (LevelUnlocked == 0)
            {
                MessageBox.Show("The password entered does not match a required level" +
                    " of password that has been set on the Setup sheet of this workbook." +
                    "  Contact your workpaper administrator.",
                    "Incorrect password", MessageBoxButtons.OK, 
                    MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Any level other than 1 to 3 returns an empty string, which the OK handler treats as
        /// unset.
        /// </summary>
        public string GetPassword( int level )
        {
            switch ( level )
            {
                case 3:
                    return Setup.GetRangeValue( "fPassword" );                   
                case 2:
                    return Setup.GetRangeValue( "rPasswordL2" );
                case 1:
                    return Setup.GetRangeValue("rPasswordL1");
                default:
                    return "";
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
