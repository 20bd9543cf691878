/*
 * Forwards events on one worksheet to workbook macros after the base handler runs: a matching
 * hyperlink click runs A2Export, and each sheet update sends its range to A2Change.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LorraRex
{
	public class A2Sheet : EWSBaseSheet
	{
		public A2Sheet(Worksheet pWS) : base(pWS, false) { }
		public A2Sheet(string SheetName) : base(SheetName) { }

		public void HandleHyperlinkClick(Range range)
		{
			base.HandleHyperlinkClick(range);

			Range cells = null;
			Range target = null;
			try
			{
				cells = range.Cells;
				// Only the top-left cell of the clicked range is compared with the link text.
				target = cells[1, 1];

				if (target.Value2.ToString() == "Export to separate workbook")
				{
					this.ExportSheet();
				}
			}
			finally
			{
				// Releases the COM wrappers taken from range, in reverse order, even when the
				// comparison throws.
				if (target != null) { Marshal.ReleaseComObject(target); }
				if (cells != null) { Marshal.ReleaseComObject(cells); }
			}

		}

		public void ExportSheet()
		{
			try
			{
				this.ExcelApp.Run("A2Export");
			}
			catch
			{
				// Any failure from Run is swallowed, and the dialog appears only when
				// Functions.AreEventsEnabled returns false.
				if (!Functions.AreEventsEnabled())
				{
					ErrorMessage em = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
					em.ShowDialog();
				}
			}
		}

		public void HandleSheetUpdate(Range range)
		{
			base.HandleSheetUpdate(range);
			try
			{
				this.ExcelApp.Run("A2Change", range);
			}
			catch
			{
				if (!Functions.AreEventsEnabled())
				{
					ErrorMessage em = new ErrorMessage(ErrorMessages.MacrosDisabled + ErrorMessages.ContactSupport, "");
					em.ShowDialog();
				}
			}
		}

	}
}
