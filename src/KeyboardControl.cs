/*
 * Saves the Num Lock, Caps Lock and Scroll Lock states and later restores them by sending each
 * changed lock's toggle key through Excel's SendKeys. GetStates must run before ResetStates,
 * because the flags default to false and would otherwise switch off every lock that is on.
 */
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class KeyboardControl
    {// Set keyboard property states managed during update
        public bool NumlockOn { get; set; }
        public bool CapsOn { get; set; }
        public bool ScrolllockOn { get; set; }
        public _Application ExcelApp { get; set; }

        public KeyboardControl()
        {
            ExcelApp = AddinModule.CurrentInstance.ExcelApp;
        }

        public void GetStates()
        {
            NumlockOn = Control.IsKeyLocked(Keys.NumLock);
            CapsOn = Control.IsKeyLocked(Keys.CapsLock);
            ScrolllockOn = Control.IsKeyLocked(Keys.Scroll);
        }

        public void ResetStates()
        {
            if (Control.IsKeyLocked(Keys.NumLock) != NumlockOn) {ExcelApp.SendKeys("{NUMLOCK}");}
            if (Control.IsKeyLocked(Keys.CapsLock) != CapsOn) { ExcelApp.SendKeys("{CAPSLOCK}"); }
            if (Control.IsKeyLocked(Keys.Scroll) != ScrolllockOn) { ExcelApp.SendKeys("{SCROLLLOCK}"); }
        }
    
    }
}
