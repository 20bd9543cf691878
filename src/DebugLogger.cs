/*
 * Shows the given text in a WPF message box, blocking until the user closes it.
 */
using System;
using System.Windows.Forms;

namespace LorraRex
{
    internal static class DebugLogger
    {
        #region initialise
        static DebugLogger()
        {
        }

        public static void Log(String errorTxt)
        {
            System.Windows.MessageBox.Show(errorTxt);
        }

        #endregion
    }
}
