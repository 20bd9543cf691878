/*
 * Drives the supporting-documents panel for one worksheet: LoadSections reads that sheet's
 * hyperlink sections from the Supporting Docs sheet and exposes them as Sections, each section
 * holding documents the user can tick. The open and delete commands walk every ticked document
 * across all sections and act through the SupportingDocsSheet created in LoadSections, so
 * LoadSections must run before any command. Adding, deleting and the check-all toggles all end by
 * replacing or reloading Sections, and that replacement is what refreshes the bound list.
 */
using LorraRex;
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Input;

namespace LorraRex
{
    public class SupportingDocsVM : INotifyPropertyChanged
    {
        #region Supporting classes
        /// <summary>
        /// Created anew on every LoadSections call; all hyperlink reads, opens and deletes go
        /// through it.
        /// </summary>
        public SupportingDocsSheet supportingDocsSheet { get; set; }
        public string SheetName { get; set; }
        /// <summary>
        /// Guard that limits LoadSections to one retry after it adds a row for a sheet that has no
        /// sections.
        /// </summary>
        public bool TriedToAddSupportingDocsRowBefore { get; set; }
        #endregion

		#region Values:

        string panelTitle;
        bool moreThanOneSection;

		ICommand openSelected;
        ICommand openDocument;
        ICommand addNewDocument;
        ICommand deleteSelected;


        bool checkAll;
		bool checkAll_Section;

        #endregion

		#region Collection
		/// <summary>
		/// Backing field for Sections; it is replaced as a whole rather than edited in place, which
		/// is what makes the view refresh.
		/// </summary>
		System.Collections.ObjectModel.ObservableCollection<SDSection> sections;
		#endregion
		
        #region Properties

        public string PanelTitle
        {
            get
            {
                return this.panelTitle;
            }
            set
            {
                if (value != this.panelTitle)
                {
                    panelTitle = value;
                    this.NotifyPropertyChanged("PanelTitle");
                }
            }
        }
        public bool MoreThanOneSection
        {
            get
            {
                return moreThanOneSection;
            }
            set
            {
                if (value != this.moreThanOneSection)
                {
                    moreThanOneSection = value;
                    NotifyPropertyChanged("MoreThanOneSection");
                }
            }
        }

        #endregion Properties

        #region Commands

        public ICommand OpenSelectedCommand
        {
            get
            {
                if (openSelected == null)
                {
                    // Open Selected is enabled only while at least one document in any section is
                    // ticked.
                    openSelected = new RelayCommand(param => this.OpenSelected(), param =>
                    {
                        var chk = (from s in this.Sections
                                   from d in s.Documents
                                   where d.IsChecked == true
                                   select d).Any();

                        return (chk);
                    });
                }
                return this.openSelected;
            }
        }

        public ICommand OpenDocumentCommand
        {
            get
            {
                if (this.openDocument == null)
                {
                    // Enabled while a row is selected; it acts on SelectedDocument, the row currently
                    // selected in the list.
                    this.openDocument = new RelayCommand(param => this.OpenDocument(), param => SelectedDocument != null);
                }
                return this.openDocument;
            }
        }

        /// <summary>
        /// Setting CheckAll ticks or unticks every document before notifying, so the Sections
        /// rebuild inside Check_UncheckAll happens first.
        /// </summary>
        public bool CheckAll
        {
            get
            {
                return this.checkAll;
            }	
            set
            {
                if (value != this.checkAll)
                {
				this.checkAll = value;
				Check_UncheckAll(value);
				this.NotifyPropertyChanged("CheckAll");
				}
            }
        }
	
		/// <summary>
		/// Applies only to the documents of the section whose name matches SelectedSection.
		/// </summary>
		public bool CheckAll_Section
        {
            get
            {
                return checkAll_Section;
            }	
            set
            {
                if (value != this.checkAll_Section)
                {
				checkAll_Section = value;
				Check_Uncheck_Section(value);
				NotifyPropertyChanged("CheckAll_Section");
				}
            }
        }

        public ICommand DeleteSelectedCommand
        {
            get
            {
                if (deleteSelected == null)
                {
                    // Uses the same any-document-ticked test as Open Selected.
                    deleteSelected = new RelayCommand(param => this.DeleteSelected(), param =>
                    {
						var chk = (from s in this.Sections
                                   from d in s.Documents
                                   where d.IsChecked == true
                                   select d).Any();

                        return (chk);
                    });
                }
                return deleteSelected;
            }
        }

        public ICommand AddNewDocumentCommand
        {
            get
            {
                if (addNewDocument == null)
                {
                    addNewDocument = new RelayCommand(param => this.AddNewDocument(), param => true);
                }
                return addNewDocument;
            }
        }

        #endregion Commands

		#region Collection
		/// <summary>
		/// Notifies only when a different collection instance is assigned, which is why the check
		/// helpers build a new collection. MoreThanOneSection is recomputed on each change, so two
		/// sections give true and one gives false.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<SDSection> Sections
		{
			get
			{
				return sections;
			}
			set
			{
				if (value != sections)
				{
					sections = value;
					MoreThanOneSection = (sections.Count > 1);
					NotifyPropertyChanged("Sections");
				}
			}
		}
		#endregion
		
		#region Selectors
        SDSection selectedSection;
		public SDSection SelectedSection
		{
			get
			{
				return selectedSection;
			}
			set
			{
				if (value != selectedSection)
				{
					selectedSection = value;
					NotifyPropertyChanged("SelectedSection");
				}
            }
        }

        SupportingDoc selectedDocument;
		public SupportingDoc SelectedDocument
		{
			get
			{
				return selectedDocument;
			}
			set
			{
				if (value != selectedDocument)
				{
					selectedDocument = value;
					NotifyPropertyChanged("SelectedDocument");
				}
			}
		}
		#endregion
		
        #region Constructors

        /// <summary>
        /// Starts with an empty collection so the bindings have something to show before
        /// LoadSections runs.
        /// </summary>
        public SupportingDocsVM()
        {
            this.Sections = new System.Collections.ObjectModel.ObservableCollection<SDSection>();
        }

        #endregion Constructors

        #region Methods
        public void LoadSections(string sheetName)
        {
            try
            {
                // SheetName is stored first, because the panel title and every command read it.
                this.SheetName = sheetName;
                SetPanelTitle(this.SheetName);

                supportingDocsSheet = new SupportingDocsSheet("Supporting Docs");


                var nSections = supportingDocsSheet.GetHyperlinkSectionsForSheet(sheetName);

                if (nSections.Count > 0)
                {
                    // Each section gets a back-reference to this view-model before being exposed.
                    foreach (var s in nSections)
                        s.SDModel = this;

                    this.Sections = new System.Collections.ObjectModel.ObservableCollection<SDSection>(nSections);

                    // An existing selection is kept across reloads of the same sheet; a load with no
                    // selection, or with a section of another sheet, picks the first section.
                    if (this.SelectedSection == null || !nSections.Exists(s => s.Name == this.SelectedSection.Name)) this.SelectedSection = this.Sections[0];
                    // The ribbon is refreshed for the sheet only when that sheet has at least one
                    // section.
                    AddinModule.CurrentInstance.wsWorkpapers.thisRibbon.CheckRibbon(sheetName);
                }
                else
                {
                    // With no sections, one row is added for the sheet and the load is retried
                    // once; the flag stops that retry from adding again and recursing further, and
                    // is reset so a later load can try again. If the retry still finds nothing,
                    // Sections is left as it was.
                    if (TriedToAddSupportingDocsRowBefore == false)
                    {
                        supportingDocsSheet.AddRowSD(sheetName);

                        TriedToAddSupportingDocsRowBefore = true;
                        this.LoadSections(sheetName);
                        TriedToAddSupportingDocsRowBefore = false;
                    }
                }
            }
            catch (Exception ex)
            {
                var w = new ErrorMessage("An error has occurred while trying to retrieve supporting docs for this sheet. " + ErrorMessages.ContactSupport, ex.ToString());
                w.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        public void SetSelectedSection(string sectionToSet)
        {
            try
            {
                // Single throws when no section, or more than one, has the given name; that
                // exception is caught below and reported.
                var s = (from q in this.Sections
                         where q.Name == sectionToSet
                         select q).Single();
                this.SelectedSection = s;
            }
            catch (Exception ex)
            {
                var w = new ErrorMessage("An error has occurred while trying to find this section. " + ErrorMessages.ContactSupport, ex.ToString());
                w.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        /// <summary>
        /// Follows the hyperlink of every ticked document in every section, in collection order,
        /// passing the sheet name along.
        /// </summary>
        public void OpenSelected()
        {
            foreach (var s in Sections)
            {
                foreach (var d in s.Documents)
                {
                    if (d.IsChecked == true)
                    {
                        supportingDocsSheet.FollowHyperlink(d.Path, SheetName);
                    }
                }
            }
        }

        public void OpenDocument()
        {
            supportingDocsSheet.FollowHyperlink(SelectedDocument.Path, SheetName);
        }

        public void AddNewDocument()
        {
            // New documents go to the selected section, or to a section named after the sheet when
            // none is selected; the dialog is modal, so the reload runs only after it closes.
            var m = new SDSelectVM(SelectedSection == null ? SheetName : SelectedSection.Name, SheetName);
            var v = new frmSDSelect();
            v.SetDataContext(m);

            v.ShowDialog();
            this.LoadSections(SheetName);
        }

        public void DeleteSelected()
        {
            try
            {
                // Nothing is deleted unless the user confirms, but the reload below runs either
                // way.
                if (MessageBox.Show("Delete selected hyperlinks?", "Delete hyperlinks", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    foreach (var s in Sections)
                    {
                        var rng = supportingDocsSheet.GetHyperlinkRangeAddressForSection(s.Name);
                        // An empty address means the section has no hyperlink range, so its
                        // documents are skipped.
                        if (rng != "")
                        {
                            foreach (var d in s.Documents)
                            {
                                if (d.IsChecked == true)
                                {
                                    supportingDocsSheet.FindAndDeleteValueInRange(d.Name, d.CellAddress);
                                    // Entries whose name starts with _Object also have an embedded
                                    // file removed, identified by the text before the first colon;
                                    // for example, a name of _Object2:Notes deletes the file
                                    // _Object2.
                                    if (d.Name.IndexOf("_Object") == 0)
                                    {
                                        var embeddedDoc = new EmbeddedDoc(SheetName);
                                        embeddedDoc.DeleteFile(d.Name.Substring(0, d.Name.IndexOf(":")));
                                    }
                                }
                            }
                        }
                    }
                }
                this.LoadSections(SheetName);
            }
            catch (Exception ex)
            {
                var w = new ErrorMessage("An error has occurred while trying to delete hyperlinks. " + ErrorMessages.ContactSupport, ex.ToString());
                w.ShowDialog();
                new ErrorLog(ex, false);
            }
        }

        public void Check_Uncheck_Section(bool check)
        {
			// Works on a copy of the list, then wraps it in a new collection and assigns it,
			// because the Sections setter only notifies when the instance changes.
			var s = Sections.ToList();
			foreach (var ss in s)
				{
					// Sections are matched to SelectedSection by name, so SelectedSection must be
					// set before this runs.
					if (ss.Name == SelectedSection.Name)
					{
						foreach (var d in ss.Documents)
						{
							d.IsChecked = check;
						}
					}
				}            

			var r = new System.Collections.ObjectModel.ObservableCollection<SDSection>(s);
			
            Sections = r;
		}

        public void Check_UncheckAll(bool check)
        {
			// Uses the same rebuild approach as Check_Uncheck_Section, but ticks or unticks the
			// documents in every section.
			var s = Sections.ToList();
			foreach (var ss in s)
				{
					foreach (var d in ss.Documents)
					{
						d.IsChecked = check;
					}
				}            

			var r = new System.Collections.ObjectModel.ObservableCollection<SDSection>(s);
			
            Sections = r;
		}

        /// <summary>
        /// Builds the title as the sheet title followed by the sheet name in brackets, so a title
        /// of Debtors on sheet I1 gives Debtors (I1); if no sheet data is found, the title is
        /// cleared. The parameter hides the SheetName property.
        /// </summary>
        public void SetPanelTitle(string SheetName)
        {
            EWSWorkpapers wsworkpapers = (EWSWorkpapers)AddinModule.CurrentInstance.wsWorkpapers;
            try
            {
                LorraRex.SheetData objSheetData = new LorraRex.SheetData();
                objSheetData = wsworkpapers.hiddenSheet.RetrieveSheetData(SheetName);

                if (objSheetData != null)
                    PanelTitle = string.Format("{0} ({1})", objSheetData.SheetTitle, SheetName);
                else
                    PanelTitle = "";
            }
            catch (Exception Ex)
            {
                // Failures are only logged, with no dialog shown, and the previous title stays in
                // place.
                new ErrorLog(Ex, false);
            }
        }

        #endregion

        #region INotifyPropertyChanged (Properties) Members
        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
