// Stands in for WPF's System.Windows.Clipboard, DataObject and DataFormats (PresentationCore) at run time under Mono, which has no WPF:
// the data goes to the WinForms clipboard.
namespace System.Windows
{
    public class DataObject
    {
        internal readonly System.Windows.Forms.DataObject Data = new System.Windows.Forms.DataObject();

        public void SetData(string format, object data)
        {
            Data.SetData(format, data);
        }

        public object GetData(string format)
        {
            return Data.GetData(format);
        }
    }

    public static class DataFormats
    {
        // The WPF names equal the WinForms ones.
        public static readonly string Html = System.Windows.Forms.DataFormats.Html;
        public static readonly string Text = System.Windows.Forms.DataFormats.Text;
        public static readonly string UnicodeText = System.Windows.Forms.DataFormats.UnicodeText;
    }

    public static class Clipboard
    {
        public static void SetDataObject(object data)
        {
            System.Windows.Forms.Clipboard.SetDataObject(data is DataObject wpf ? wpf.Data : data, true);
        }

        public static void SetText(string text)
        {
            System.Windows.Forms.Clipboard.SetText(text);
        }
    }
}
