using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using Point = System.Drawing.Point;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UserControl = System.Windows.Controls.UserControl;

namespace LorraRex
{
    public partial class frmDriveBrowser : System.Windows.Forms.Form
    {
        public frmDriveBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is where 'DataContext' can be assigned to the viewmodel, enabling the form to be bound and the data to 
        /// respond to changes. The control on the form is called and named 'driveBrowser1'
        /// </summary>
        /// <param name="browserVM"></param>
        public void SetDataContext( OneDriveBrowserVM browserVM)
        {
            this.driveBrowser1.DataContext = browserVM;
            browserVM.CurrentForm = this;
        }
        public void SetDataContext( FYIBrowserVM browserVM)
        {
            this.driveBrowser1.DataContext = browserVM;
            browserVM.CurrentForm = this;
        }

        public void SetDataContext(SuiteFilesBrowserVM browserVM)
        {
            this.driveBrowser1.DataContext = browserVM;
            browserVM.CurrentForm = this;
        }
    }
}
