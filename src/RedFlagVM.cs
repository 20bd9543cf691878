/*
 * Lists the validation sections for one worksheet. LoadSections reads them through RedFlagData and
 * replaces Sections as a whole, raising a change notification so the bound list redraws.
 * SelectedItem tracks the section chosen in the view. Sections starts as an empty collection, so
 * bindings never see null before the first load.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Office.Interop.Excel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LorraRex
{
    public class RedFlagVM : INotifyPropertyChanged
    {
        private RFSection selectedItem;
        private ObservableCollection<RFSection> sections;

        public RedFlagVM()
        {
            Sections = new ObservableCollection<RFSection>();
        }

        public RFSection SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (value != selectedItem)
                {
                    selectedItem = value;
                    NotifyPropertyChanged("SelectedItem");
                }
            }
        }

        public ObservableCollection<RFSection> Sections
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
                    NotifyPropertyChanged("Sections");
                }
            }
        }

        public void LoadSections(string sheetName)
        {
            try
            {
                RedFlagData data = new RedFlagData(sheetName);
                ObservableCollection<RFSection> rfSections = data.GetRedFlagCurrentSections();
                // Wrapping the result in a new collection makes it always differ from the current
                // Sections instance, so the setter always raises the notification.
                rfSections = new ObservableCollection<RFSection>(rfSections);
                Sections = rfSections;
            }
            catch (Exception ex)
            {
                new ErrorLog(ex);
                // Unlike the notes view model, failures are logged and then rethrown, so the
                // caller must handle them.
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
