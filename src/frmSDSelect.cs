/*
 * Windows Forms shell that hosts the WPF selection view in an ElementHost and links it to its view
 * model.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using Microsoft.Office.Core;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;
using Graphics = System.Drawing.Graphics;
using Point = System.Drawing.Point;
using Icon = System.Drawing.Icon;
using Image = System.Drawing.Image;
using FontStyle = System.Drawing.FontStyle;
using ImageFormat = System.Drawing.Imaging.ImageFormat;
using Application = Microsoft.Office.Interop.Excel.Application;
using Range = Microsoft.Office.Interop.Excel.Range;
using Style = Microsoft.Office.Interop.Excel.Style;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;

namespace LorraRex
{
    public partial class frmSDSelect : Form
    {
        public frmSDSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before showing the form, because SDSelectVM closes the dialog through the
        /// CurrentForm reference stored here and the view's bindings resolve against selectVM.
        /// </summary>
        public void SetDataContext(SDSelectVM selectVM)
        {
            sdSelect1.DataContext = selectVM;
            selectVM.CurrentForm = this;
        }
    }
}
