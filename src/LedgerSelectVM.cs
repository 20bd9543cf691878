/*
 * Backs a WPF picker for one contact and one of that contact's ledgers for the workbook's balance
 * year. The constructor reads the year from the workbook first and then loads the contacts, so the
 * year is set before any ledger request uses it. Setting SelectedContact fetches that contact's
 * ledgers at once through the connection. The Select, Cancel and Disconnect commands all close
 * CurrentForm, so CurrentForm must be assigned before any command runs. The caller reads
 * SelectedContact and SelectedLedger afterwards; after Cancel, SelectedContact is null. Each
 * property raises PropertyChanged only when its value actually changes.
 */
using DotNetOpenAuth.OAuth2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace LorraRex
{
	public class LedgerSelectVM : INotifyPropertyChanged
	{
		private string currentYear;

		private string headingImage;

		private string formHeading;

		private ICommand select;

		private ICommand disconnect;

		private ICommand cancel;

		private ObservableCollection<IFirmContact> contacts;

		private IFirmContact selectedContact;

		private ObservableCollection<IFirmLedger> ledgers;

		private IFirmLedger selectedLedger;

		public iFirmConnect connection { get; set; }

		public List<LedgerAccount> LedgerChart { get; set; }

		public Form CurrentForm { get; set; }

		public bool IsLivestock { get; set; }

		public string CurrentYear
		{
			get
			{
				return this.currentYear;
			}
			set
			{
				if (value != this.currentYear)
				{
					this.currentYear = value;
					this.NotifyPropertyChanged("CurrentYear");
				}
			}
		}

		public string HeadingImage
		{
			get
			{
				return this.headingImage;
			}
			set
			{
				if (value != this.headingImage)
				{
					this.headingImage = value;
					this.NotifyPropertyChanged("HeadingImage");
				}
			}
		}

		public string FormHeading
		{
			get
			{
				return this.formHeading;
			}
			set
			{
				if (value != this.formHeading)
				{
					this.formHeading = value;
					this.NotifyPropertyChanged("FormHeading");
				}
			}
		}

		/// <summary>
		/// Created once on first read. Its can-execute check returns true only while a ledger is
		/// selected.
		/// </summary>
		public ICommand SelectCommand
		{
			get
			{
				if (this.select == null)
				{
					this.select = new RelayCommand(delegate(object param)
					{
						this.Select();
					}, delegate(object param)
					{
						return this.SelectedLedger != null;
					});
				}
				return this.select;
			}
		}

		public ICommand DisconnectCommand
		{
			get
			{
				if (this.disconnect == null)
				{
					this.disconnect = new RelayCommand(delegate(object param)
					{
						this.Disconnect();
					}, (object param) => true);
				}
				return this.disconnect;
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				if (this.cancel == null)
				{
					this.cancel = new RelayCommand(delegate(object param)
					{
						this.Cancel();
					}, (object param) => true);
				}
				return this.cancel;
			}
		}

		public ObservableCollection<IFirmContact> Contacts
		{
			get
			{
				return this.contacts;
			}
			set
			{
				if (value != this.contacts)
				{
					this.contacts = value;
					this.NotifyPropertyChanged("Contacts");
				}
			}
		}

		/// <summary>
		/// A non-null contact triggers a synchronous service call that replaces Ledgers. Setting
		/// null leaves Ledgers and SelectedLedger unchanged.
		/// </summary>
		public IFirmContact SelectedContact
		{
			get
			{
				return this.selectedContact;
			}
			set
			{
				if (value != this.selectedContact)
				{
					this.selectedContact = value;
					this.NotifyPropertyChanged("SelectedContact");
					if (this.SelectedContact != null)
					{
						this.PopulateLedgers(this.SelectedContact.id);
					}
				}
			}
		}

		public ObservableCollection<IFirmLedger> Ledgers
		{
			get
			{
				return this.ledgers;
			}
			set
			{
				if (value != this.ledgers)
				{
					this.ledgers = value;
					this.NotifyPropertyChanged("Ledgers");
				}
			}
		}

		public IFirmLedger SelectedLedger
		{
			get
			{
				return this.selectedLedger;
			}
			set
			{
				if (value != this.selectedLedger)
				{
					this.selectedLedger = value;
					this.NotifyPropertyChanged("SelectedLedger");
				}
			}
		}

		/// <summary>
		/// IsLivestock is assigned before PopulateCurrentYear because it picks which sheet the
		/// balance date comes from. If the date is blank, that call throws, so construction fails
		/// before any contacts are requested.
		/// </summary>
		public LedgerSelectVM(iFirmConnect connect, bool isLivestock = false)
		{
			this.FormHeading = "Connect to MELRILIX iFirm";
			this.HeadingImage = "/MELRILIX Workpapers;component/Images/cloud-computing.png";
			this.connection = connect;
			this.IsLivestock = isLivestock;
			this.PopulateCurrentYear();
			this.PopulateContacts();
		}

		public void PopulateContacts()
		{
			ObservableCollection<IFirmContact> contacts = new ObservableCollection<IFirmContact>();
			// Expects a JSON object whose "data" array holds objects with an integer "id" and a
			// string "name"; the array is reached through dynamic binding.
			foreach (JObject item in ((dynamic)JsonConvert.DeserializeObject(this.connection.GetData("ledgers/api/WorkPaperIntegration/Contacts"))).data)
			{
				int id = (int)item["id"];
				string name = (string)item["name"];
				IFirmContact contact = new IFirmContact
				{
					id = id,
					name = name
				};
				contacts.Add(contact);
			}
			// Sorted by name with the default string comparer, then assigned as one new collection
			// so bindings see a single Contacts change.
			this.Contacts = new ObservableCollection<IFirmContact>(contacts.OrderBy((IFirmContact x) => x.name).ToList<IFirmContact>());
		}

		public void PopulateLedgers(int contactId)
		{
			ObservableCollection<IFirmLedger> ledgerList = new ObservableCollection<IFirmLedger>();
			// For example, contact 42 sends contactId=42 together with CurrentYear, the four-digit
			// year string of the balance date.
			string data = this.connection.GetData(string.Format("ledgers/api/WorkPaperIntegration/Ledgers?contactId={0}&year={1}", contactId.ToString(), this.CurrentYear));
			foreach (JObject item in ((dynamic)JsonConvert.DeserializeObject(data)).data)
			{
				int id = (int)item["id"];
				string name = (string)item["name"];
				IFirmLedger ledger = new IFirmLedger
				{
					id = id,
					name = name
				};
				ledgerList.Add(ledger);
			}
			// SelectedLedger is not reset here and may still refer to a ledger from the previous
			// contact's list.
			this.Ledgers = ledgerList;
		}

		public void PopulateCurrentYear()
		{
			// default(DateTime) stands for a blank balance-date cell. Livestock workbooks read the
			// Workpaper Header sheet and others read the Workbench sheet, as the messages below
			// state.
			DateTime balanceDate = this.IsLivestock ? BalanceDateRetriever.GetBalanceDate_LORLEDOR() : BalanceDateRetriever.GetBalanceDate_EWS();
			if (balanceDate == default(DateTime))
			{
				new ErrorMessage(this.IsLivestock ? "The balance date field on the Workpaper Header sheet is blank.  Enter a balance date and try again." : "The balance date field on the Workbench sheet is blank.  Enter a balance date and try again.", "").ShowDialog();
				// The message is shown first; the exception then ends the caller, which is the
				// constructor when called from there.
				throw new Exception("The balancedate field is blank.");
			}
			this.CurrentYear = balanceDate.ToString("yyyy");
		}

		public void Select()
		{
			this.CurrentForm.Close();
		}

		public void Cancel()
		{
			// Clearing the contact before closing signals to the caller that nothing was chosen.
			// Because the value is null, no ledger request is made.
			this.SelectedContact = null;
			this.SelectedLedger = null;
			this.CurrentForm.Close();
		}

		/// <summary>
		/// Ends the connection and closes the form; the ledger selection is cleared, so the caller
		/// does not use it without a connection.
		/// </summary>
		public void Disconnect()
		{
			this.connection.Disconnect();
			this.SelectedLedger = null;
			this.CurrentForm.Close();
		}

		private void NotifyPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
