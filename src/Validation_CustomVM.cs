// Validation_CustomVM: the "assign" dialog of the Custom Validation
// Points sheet. Sheets lists the workbook's sheet types (Hidden sheet rows) to tick; OK keeps the
// ticks, Cancel clears Sheets, and both close CurrentForm.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace LorraRex
{
    public class Validation_CustomVM : INotifyPropertyChanged
    {
        private List<Sheet_Item> sheets;
        private ICommand ok;
        private ICommand cancel;

        public Validation_CustomVM(RFQuestion point)
        {
            ValidationPoint = point;
            Sheets = LoadSheets();
        }

        public RFQuestion ValidationPoint { get; set; }

        public System.Windows.Forms.Form CurrentForm { get; set; }

        public List<Sheet_Item> Sheets
        {
            get { return sheets; }
            set { if (value != sheets) { sheets = value; NotifyPropertyChanged("Sheets"); } }
        }

        public ICommand OKCommand
        {
            get
            {
                if (ok == null)
                    ok = new RelayCommand(param => this.OK(), param => Sheets != null && Sheets.Any(s => s.IsChecked));
                return ok;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancel == null)
                    cancel = new RelayCommand(param => this.Cancel(), param => true);
                return cancel;
            }
        }

        public void OK()
        {
            CurrentForm.Close();
        }

        public void Cancel()
        {
            Sheets = null;
            CurrentForm.Close();
        }

        private List<Sheet_Item> LoadSheets()
        {
            var items = new List<Sheet_Item>();
            var hidden = new HiddenSheet();
            double lastRow = hidden.GetLastUsedRowInRange("SheetTypeCol");
            for (double row = 1; row <= lastRow; row++)
            {
                string sheetType = hidden.GetRangeValue_R1C1(row, hidden.SheetTypeCol);
                // data rows carry a numeric OnOff flag; headings do not
                if (sheetType == "" || !int.TryParse(hidden.GetRangeValue_R1C1(row, hidden.OnOffCol), out _)) continue;
                if (items.Any(i => i.SheetType == sheetType)) continue;
                items.Add(new Sheet_Item() { SheetType = sheetType, DisplayName = sheetType + " - " + hidden.GetRangeValue_R1C1(row, hidden.SheetTitleCol) });
            }
            return items;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
