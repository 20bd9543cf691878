// The licence dialog shown when the floating licence server cannot be reached: Retry requests a lease, Cancel runs not activated.
using wyDay.TF;

namespace LorraRex
{
    public class frmInternetErr : LeaseExpired
    {
        public frmInternetErr(TurboFloat tf) : base(tf)
        {
            this.lblMessage.Text = "The floating license server could not be reached. Retry, or cancel to run MELRILIX Workpapers not activated.";
            this.Name = "frmInternetErr";
            this.Text = "Floating license server unavailable";
        }
    }
}
