// Stands in for WPF's System.Windows.MessageBox (PresentationFramework) at run time under Mono, which has no WPF: it shows a WinForms message box.
namespace System.Windows
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            // The WPF values equal the WinForms ones (buttons, icon, result).
            return (MessageBoxResult)System.Windows.Forms.MessageBox.Show(messageBoxText, caption,
                (System.Windows.Forms.MessageBoxButtons)button, (System.Windows.Forms.MessageBoxIcon)icon);
        }
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4
    }

    public enum MessageBoxImage
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
