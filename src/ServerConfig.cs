// The licence dialog shown when the floating licence server's location is not set: it asks for no address;
// Retry requests a lease, Cancel stays not activated.
using wyDay.TF;

namespace LorraRex
{
    public class ServerConfig : LeaseExpired
    {
        public ServerConfig(TurboFloat tf) : base(tf)
        {
            this.lblMessage.Text = "The location of the floating license server is not set. Retry to request a lease, or cancel.";
            this.Name = "ServerConfig";
            this.Text = "Floating license server";
        }
    }
}
