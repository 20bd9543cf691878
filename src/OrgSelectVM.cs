/*
 * Backs an organisation-picker form. The constructor sorts the given organisations by name into
 * Orgs, the view binds its selection to SelectedOrg, and each command records the user's choice
 * and then closes the hosting form. Callers read the outcome after the form closes: after Cancel
 * SelectedOrg is null, after Select it keeps the chosen organisation, and AddNewConnection or
 * DisconnectClient flag the other two exits. CurrentForm must be assigned before any command runs,
 * because every action closes it with no null check.
 */
using System.Net.Http;
using System.ComponentModel;
using System.Windows.Input;
using Application = System.Windows.Application;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static System.Windows.Forms.DataFormats;
using System.Collections.ObjectModel;


namespace LorraRex
{
    /// <summary>
    ///////This Class allows the user to select the Base client from a list of organisations that have been created for the active Xero account
    /// </summary>

    public class OrgSelectVM : INotifyPropertyChanged
    {
        public Form CurrentForm { get; set; } 
        public bool AddNewConnection { get; set; }
        public bool DisconnectClient { get; set; }

        public OrgSelectVM(List<Organisation> organisations, string formHeading)
        {
            // OrderBy is a stable sort, so organisations with equal names keep their input order;
            // a null list throws here.
            List<Organisation> sorted = organisations.OrderBy(o => o.Name).ToList();
            // The sorted list is copied into an ObservableCollection so the view is told when
            // items are added or removed.
            Orgs = new ObservableCollection<Organisation>(sorted);
            FormHeading = formHeading;
            HeadingImage = "/MELRILIX Workpapers;component/Images/cloud-computing.png";
        }

        string headingImage;
        public string HeadingImage
        {
            get
            {
                return headingImage;
            }
            set
            {
                if (value != headingImage)
                {
                    headingImage = value;
                    NotifyPropertyChanged("HeadingImage");
                }
            }
        }

        string formHeading;
        public string FormHeading
        {
            get
            {
                return formHeading;
            }
            set
            {
                if (value != formHeading)
                {
                    formHeading = value;
                    NotifyPropertyChanged("FormHeading");
                }
            }
        }

        ICommand select;
        public ICommand SelectCommand
        {
            get
            {
                if (select == null)
                {
                    // The can-execute predicate is true only while an organisation is highlighted,
                    // so Select is meant to be used when SelectedOrg holds the chosen client.
                    select = new RelayCommand(param => this.Select(), (param) =>this.SelectedOrg != null);
                }
                return select;
            }
        }

        ICommand disconnect;
        public ICommand DisconnectCommand
        {
            get
            {
                if (disconnect == null)
                {
                    // Disconnect has the same requirement, so SelectedOrg names the client to
                    // disconnect when DisconnectClient comes back true.
                    disconnect = new RelayCommand(param => this.Disconnect(), (param) => this.SelectedOrg != null);
                }
                return disconnect;
            }
        }

        ICommand cancel;
        public ICommand CancelCommand
        {
            get
            {
                if (cancel == null)
                {
                    cancel = new RelayCommand(param => this.Cancel(), (param) => true);
                }
                return cancel;
            }
        }

        ICommand connectNew;
        public ICommand ConnectNewCommand
        {
            get
            {
                if (connectNew == null)
                {
                    connectNew = new RelayCommand(param => this.ConnectNew(), (param) => true);
                }
                return connectNew;
            }
        }

        ObservableCollection<Organisation> orgs;
        public ObservableCollection<Organisation> Orgs
        {
            get
            {
                return orgs;
            }
            set
            {
                if (value != orgs)
                {
                    orgs = value;
                    NotifyPropertyChanged("Orgs");
                }
            }
        }

        Organisation selectedOrg;
        public Organisation SelectedOrg
        {
            get
            {
                return selectedOrg;
            }
            set
            {
                if (value != selectedOrg)
                {
                    selectedOrg = value;
                    NotifyPropertyChanged("SelectedOrg");

                }
            }
        }

        public void Select()
        {
            CurrentForm.Close();
        }

        public void Cancel()
        {
            // Clearing the selection lets the caller treat a null SelectedOrg as a cancelled
            // dialog, even if a row was highlighted before Cancel.
            SelectedOrg = null;
            CurrentForm.Close();
        }

        public void ConnectNew()
        {
            // SelectedOrg is left as it was here, so callers need to check AddNewConnection before
            // acting on a selection.
            AddNewConnection = true;
            CurrentForm.Close();
        }

        public void Disconnect()
        {
            DisconnectClient = true;
            // The flag only records the request; the token revocation itself is left to whoever
            // reads DisconnectClient after the form closes.
            CurrentForm.Close();
        }

        //--------------------------------------------------------------------------------------------------------
        //Standard function for all_list to refresh
        //--------------------------------------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
