/*
 * Sets the enabled, visible and pressed state of the add-in's ribbon tab controls from the active
 * worksheet and from values read off named workbook sheets. Setting RibbonEnabled to false turns
 * the controls off through DisableRibbon. Setting it to true reads the active sheet's name and
 * hands it to CheckRibbon, which looks up that sheet's stored data and then runs either
 * UpdateRibbon or DisableRibbon. UpdateRibbon walks every group except "Activation" and sets each
 * control by its Id, passing some buttons to separate setter classes. CheckRibbon must run first,
 * because it fills the sheetName and sheetData fields that UpdateRibbon and its helpers read.
 */
using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace LorraRex
{
	public class MELRILIXRibbon : BaseRibbon
	{
		public MELRILIXRibbon()
		{
			// The add-in's shared workpapers object is cast to EWSWorkpapers, so an instance of
			// any other type throws InvalidCastException here.
			this.wsWorkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
		}

		public override bool RibbonEnabled
		{
			get
			{
				return this.ribbonEnabled;
			}
			set
			{
                // The field is stored before the check, so the getter already returns the new
                // value while the ribbon is being disabled or refreshed.
                this.ribbonEnabled = value;
                if (!this.RibbonEnabled)
                {
                    this.DisableRibbon();
                    return;
                }
				// The COM worksheet reference is released in the finally block, so it is freed
				// even when CheckRibbon throws.
				Worksheet worksheet = null;
				try
				{
					worksheet = (Worksheet)AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
					this.CheckRibbon(worksheet.Name);
				}
				finally
				{
					if (worksheet != null)
					{
						Marshal.ReleaseComObject(worksheet);
					}
				}
			}
		}

		public override void CheckRibbon(string sheet_name)
		{
			try
			{
				// An empty name stands for the active sheet, so CheckRibbon("") reads
				// ActiveSheet's name; any other string is used as given.
				this.sheetName = ((sheet_name == "") ? this.getCurrentSheetName() : sheet_name);
				// A null result means no data is stored for this sheet, and in that case every
				// control is disabled instead of updated.
				this.sheetData = this.wsWorkpapers.hiddenSheet.RetrieveSheetData(this.sheetName);
				if (this.sheetData != null)
				{
					this.UpdateRibbon();
				}
				else
				{
					this.DisableRibbon();
				}
			}
			catch (Exception ex)
			{
				// The error is logged and then rethrown, so callers such as the RibbonEnabled
				// setter still see the failure.
				new ErrorLog(ex, false);
				throw;
			}	
		}

		public override void UpdateRibbon()
		{
			// The B1 status, the static flag and the import system are read once here and reused
			// for every control in the loop below.
			EWSBaseSheet b1Sheet = new EWSBaseSheet("B1");
			string b1Status = b1Sheet.GetRangeValue("STATUS");
			EWSBaseSheet hiddenSheet = new EWSBaseSheet("Hidden");
			string isStatic = hiddenSheet.GetRangeValue("IsStatic");
			this.Setup = new EWSBaseSheet("Setup");
			string importSystem = this.Setup.GetRangeValue("qSystem");
			foreach (ADXRibbonGroup adxribbonGroup in AddinModule.CurrentInstance.tabLorraRex.Controls)
			{
				// The "Activation" group is skipped, so this method never changes its visibility
				// or its controls.
				if (adxribbonGroup.Id != "Activation")
				{
					adxribbonGroup.Visible = true;
					foreach (ADXRibbonCustomControl adxribbonCustomControl in adxribbonGroup.Controls)
					{
						if (adxribbonCustomControl is ADXRibbonButton)
						{
							ADXRibbonButton adxribbonButton = adxribbonCustomControl as ADXRibbonButton;
							string id = adxribbonButton.Id;
							// These three review buttons are left untouched by this loop.
							if (id == "btnLevel1Review" || id == "btnLevel2Review" || id == "btnReworkRequired")
							{
							}
							else if (id == "btnRedFlags")
							{
								RedFlagButtonSetter redFlagButtonSetter = new RedFlagButtonSetter();
								redFlagButtonSetter.SetRedFlagButton(this.sheetName, adxribbonButton);
							}
							else if (id == "btnUploadJournal")
							{
								if (this.sheetData != null && isStatic != "1")
								{
									// For example, TabName "D4" or an empty import system disables
									// the button, and a static workbook ("1") disables it in every
									// case.
									adxribbonButton.Enabled = ((this.sheetData.TabName == "D1" || this.sheetData.TabName == "D2" || this.sheetData.TabName == "D3") && importSystem != "");
								}
								else
								{
									adxribbonButton.Enabled = false;
								}
							}
							else if (id == "btnRefreshCodes")
							{
								if (this.sheetData != null)
								{
									adxribbonButton.Enabled = (this.sheetData.TabName == "D1" || this.sheetData.TabName == "D2" || this.sheetData.TabName == "D3");
								}
								else
								{
									adxribbonButton.Enabled = false;
								}
							}
							else if (id == "btnDeleteJournal")
							{
								adxribbonButton.Enabled = false;
							}
							else if (id == "btnRefresh")
							{
								EWSBaseSheet coaSheet = new EWSBaseSheet("COA");
								// The LOCKED check applies only to the "MELRILIX iFirm" branch. So
								// a non-empty COA!A1 enables Refresh even when B1 is LOCKED.
								if (coaSheet.GetRangeValue("A1") != "" || importSystem == "MELRILIX iFirm - CSV" || importSystem == "iFirm" || (importSystem == "MELRILIX iFirm" && hiddenSheet.GetRangeValue("iFirmLedgerId") != "" && b1Status != "LOCKED"))
								{
									adxribbonButton.Enabled = true;
								}
								else
								{
									adxribbonButton.Enabled = false;
								}
							}
							else if (id == "btnImportGL")
							{
								// The two systems that enable Refresh directly ("MELRILIX iFirm -
								// CSV" and "iFirm") keep Import GL disabled, as do a locked B1 and
								// an empty import system.
								if (b1Status != "LOCKED" && importSystem != "" && importSystem != "MELRILIX iFirm - CSV" && importSystem != "iFirm")
								{
									adxribbonButton.Enabled = true;
								}
								else
								{
									adxribbonButton.Enabled = false;
								}
							}
							else if (id == "btnRollover")
							{							
								// Rollover is off in the LOCKED and TRACK CHANGES states and on
								// for any other B1 status, including an empty one.
								if (b1Status != "LOCKED" && b1Status != "TRACK CHANGES")
								{
									adxribbonButton.Enabled = true;
								}
								else
								{
									adxribbonButton.Enabled = false;
								}
							}		
							else if (id == "btnViewAll")
							{
								ViewAllButtonSetter viewAllButtonSetter = new ViewAllButtonSetter();
								viewAllButtonSetter.SetViewAllButton(this.sheetName, adxribbonButton);
							}
							else if (id == "btnAddRow")
							{
								adxribbonButton.Enabled = false;
							}
							else if (id == "btnNotes")
							{
								adxribbonButton.Enabled = true;
								NotesButtonCountRefresher notesButtonCountRefresher = new NotesButtonCountRefresher();
								notesButtonCountRefresher.RefreshNoteCount(this.sheetName, adxribbonButton);
							}
							else if (id == "btnReconciled")
							{
								// The formula setter runs before the button setter is created, so
								// whatever it writes to the sheet is already there when
								// SetReconciledButton reads it.
								new ReconciliationFormulaSetter().SetFormula(this.sheetName);
								ReconciliationButtonSetter reconciliationButtonSetter = new ReconciliationButtonSetter(adxribbonButton);
								reconciliationButtonSetter.SetReconciledButton(this.sheetName);
							}
							else if (id == "btnOpenNotes")
							{
								OpenNotesButtonSetter openNotesButtonSetter = new OpenNotesButtonSetter();
								openNotesButtonSetter.SetOpenNotesButton(this.sheetName, adxribbonButton);
							}
							else if (id == "btnComplete")
							{
								ReviewerStatusButtonSetter reviewerStatusButtonSetter = new ReviewerStatusButtonSetter();
								reviewerStatusButtonSetter.Set_StatusDropDown_ReviewerToggleButtons(this.sheetName);
							}
							else if (id == "btnRevokeiFirm")
							{
								iFirmConnect ifirmConnect = new iFirmConnect(false);
								// The button is enabled only while the stored iFirm state holds an
								// access token.
								adxribbonButton.Enabled = (ifirmConnect.State.AccessToken != null);
							}
							else if (id == "btnSynciFirm")
							{
								adxribbonButton.Enabled = this.wsWorkpapers.isDVWorkbook;
							}
							else
							{
								// Any button whose Id is not handled above is enabled.
								adxribbonButton.Enabled = true;
							}
						}
						else if (adxribbonCustomControl is ADXRibbonSplitButton)
						{
							ADXRibbonSplitButton adxribbonSplitButton = adxribbonCustomControl as ADXRibbonSplitButton;
							// Only the btnSetupOptions split button is enabled here; every other
							// split button keeps its current state, but its menu items are still
							// checked below.
							if (adxribbonSplitButton.Id == "btnSetupOptions")
							{
								adxribbonSplitButton.Enabled = true;
							}
							foreach (object obj in adxribbonCustomControl.AsRibbonSplitButton.Controls)
							{
								// Each child of a split button is cast to ADXRibbonMenu and each
								// menu entry to ADXRibbonButton, so a child of any other type
								// throws InvalidCastException.
								using (IEnumerator<object> enumerator = ((IEnumerable<object>)((ADXRibbonMenu)obj).AsRibbonMenu.Controls).GetEnumerator())
								{
									while (enumerator.MoveNext())
									{
										ADXRibbonButton menuButton = (ADXRibbonButton)enumerator.Current;
										string id = menuButton.Id;
										if (id == "btnSetup")
										{
											menuButton.Enabled = true;
											// Pressed shows whether the Setup sheet is currently
											// visible.
											menuButton.Pressed = this.Setup.GetVisibility();
										}
										else if (id == "btnTrackedChanges")
										{
											EWSBaseSheet trackedChangesSheet = new EWSBaseSheet("Tracked Changes");
											menuButton.Enabled = true;
											menuButton.Pressed = trackedChangesSheet.GetVisibility();
										}
									}
								}
							}
						}
						else if (adxribbonCustomControl is ADXRibbonDropDown)
						{
							string id = (adxribbonCustomControl as ADXRibbonDropDown).Id;
							// ddStatus is skipped here, and any dropdown other than ddiFirmSync is
							// also left unchanged.
							if (id != "ddStatus")
							{
								if (id == "ddiFirmSync")
								{
									ADXRibbonDropDown adxribbonDropDown = adxribbonCustomControl as ADXRibbonDropDown;
									adxribbonDropDown.Enabled = this.wsWorkpapers.isDVWorkbook;
									string autoSync = hiddenSheet.GetRangeValue("riFirmAutoSync");
									// An empty stored value keeps whatever item the dropdown
									// already has selected.
									if (autoSync != "")
									{
										adxribbonDropDown.SelectedItemId = autoSync;
									}
								}
							}
						}
						else if (adxribbonCustomControl is ADXRibbonBox && adxribbonCustomControl.AsRibbonBox.Id == "rbCreateJnl")
						{
							foreach (ADXRibbonCustomControl boxControl in adxribbonCustomControl.AsRibbonBox.Controls)
							{
								if (boxControl is ADXRibbonButton)
								{
									ADXRibbonButton boxButton = boxControl.AsRibbonButton;
									if (boxButton.Id == "btnCreateJournal")
									{
										// The button is first enabled only for Journal 1 or 2 on a
										// non-static, unlocked workbook. The check below can then
										// still turn it off.
										if (this.sheetData != null && isStatic != "1" && b1Status != "LOCKED")
										{
											boxButton.Enabled = (this.sheetData.Journal == 1 || this.sheetData.Journal == 2);
										}
										else
										{
											boxButton.Enabled = false;
										}
										if (boxButton.Enabled)
										{
											string currentJournalOption = "";
											// Journal 2 reads ddJournalType2 and any other value
											// reads ddJournalType. For example, Journal 1 with a
											// selection containing "D1", while the D1 sheet's
											// STATUS is "LOCKED", ends disabled.
											if (this.sheetData.Journal == 2)
											{
												currentJournalOption = this.GetCurrentJournalOption(2);
											}
											else
											{
												currentJournalOption = this.GetCurrentJournalOption(1);
											}
											boxButton.Enabled = this.ShouldCreateJournalButtonBeEnabled(currentJournalOption);
										}
									}
								}
								else if (boxControl is ADXRibbonDropDown && isStatic != "1")
								{
									ADXRibbonDropDown boxDropDown = boxControl as ADXRibbonDropDown;
									string dropDownId = boxDropDown.Id;
									if (dropDownId != "ddJournalType")
									{
										if (dropDownId == "ddJournalType2")
										{
											// ddJournalType2 is shown and enabled only for Journal
											// 2.
											boxDropDown.Enabled = (this.sheetData.Journal == 2);
											boxDropDown.Visible = (this.sheetData.Journal == 2);
										}
									}
									else
									{
										// Journal 2 hides ddJournalType. Any other value keeps it
										// visible, but only Journal 1 enables it, so Journal 0
										// shows it greyed out.
										boxDropDown.Enabled = (this.sheetData.Journal == 1);
										boxDropDown.Visible = !(this.sheetData.Journal == 2);
									}
								}
							}
						}
					}
				}
			}
		}

		public override void DisableRibbon()
		{
			// Disabling still sets each group's Visible to true, so the tab stays populated and
			// only the controls are greyed out. The "Activation" group is left alone, as in
			// UpdateRibbon.
			foreach (ADXRibbonGroup adxribbonGroup in AddinModule.CurrentInstance.tabLorraRex.Controls)
			{
				if (adxribbonGroup.Id != "Activation")
				{
					adxribbonGroup.Visible = true;
					foreach (ADXRibbonCustomControl adxribbonCustomControl in adxribbonGroup.Controls)
					{
						if (adxribbonCustomControl is ADXRibbonButton)
						{
							(adxribbonCustomControl as ADXRibbonButton).Enabled = false;
						}
						else if (adxribbonCustomControl is ADXRibbonSplitButton)
						{
							(adxribbonCustomControl as ADXRibbonSplitButton).Enabled = false;
							// Menu items inside each split button are disabled as well, using the
							// same menu and button casts as UpdateRibbon.
							foreach (object obj in adxribbonCustomControl.AsRibbonSplitButton.Controls)
							{
								foreach (object item in ((ADXRibbonMenu)obj).AsRibbonMenu.Controls)
								{
									((ADXRibbonButton)item).Enabled = false;
								}
							}
						}
						else if (adxribbonCustomControl is ADXRibbonDropDown)
						{
							(adxribbonCustomControl as ADXRibbonDropDown).Enabled = false;
						}
						else if (adxribbonCustomControl is ADXRibbonBox)
						{
							// Only dropdowns and buttons inside a box are disabled; any other box
							// child keeps its state.
							foreach (ADXRibbonCustomControl boxControl in adxribbonCustomControl.AsRibbonBox.Controls)
							{
								if (boxControl is ADXRibbonDropDown)
								{
									(boxControl as ADXRibbonDropDown).Enabled = false;
								}
								else if (boxControl is ADXRibbonButton)
								{
									(boxControl as ADXRibbonButton).Enabled = false;
								}
							}								
						}
					}
				}
			}
		}

		public override bool ShouldCreateJournalButtonBeEnabled(string OptionID)
		{
			// "D3" is tested before "D1", so an option whose Id contains both is judged by the D3
			// sheet.
			if (OptionID.IndexOf("D3") != -1)
			{
				if (this.wsWorkpapers.CheckIfSheetExists("D3"))
				{
					return new EWSBaseSheet("D3").GetRangeValue("STATUS") != "LOCKED";
				}
				// A journal target sheet that does not exist yet counts as unlocked, so the button
				// stays enabled.
				return true;
			}
			else
			{
				if (OptionID.IndexOf("D1") == -1)
				{
					// An option containing neither "D1" nor "D3", including an empty one, disables
					// the button.
					return false;
				}
				if (this.wsWorkpapers.CheckIfSheetExists("D1"))
				{
					return new EWSBaseSheet("D1").GetRangeValue("STATUS") != "LOCKED";
				}
				return true;
			}
		}

		public override string GetCurrentJournalOption(int journalType)
		{
			ADXRibbonDropDown adxribbonDropDown;
			// Any journalType other than 2 reads ddJournalType.
			if (journalType == 2)
			{
				adxribbonDropDown = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddJournalType2");
			}
			else
			{
				adxribbonDropDown = ButtonRetrieval.GetDropDownFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "ddJournalType");
			}
			return adxribbonDropDown.SelectedItemId;
		}

		public string getCurrentSheetName()
		{
			Worksheet worksheet = null;
			string name;
			try
			{
				// The name is copied while the COM reference is held, and the reference is
				// released in finally even if reading the name throws.
				worksheet = (Worksheet)AddinModule.CurrentInstance.ExcelApp.ActiveSheet;
				name = worksheet.Name;
			}
			finally
			{
				if (worksheet != null)
				{
					Marshal.ReleaseComObject(worksheet);
				}
			}
			return name;
		}
	}
}
