using System.Windows.Controls;

namespace LorraRex
{
    /// <summary>
    /// Interaction logic for journalupload.xaml
    /// </summary>
    public partial class JournalUpload : UserControl
    {
        public JournalUpload()
        {
            InitializeComponent();
        }

    }
}
