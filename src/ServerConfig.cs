// Stands in for the missing licence dialog that asks for the floating licence server's location: OK requests a lease from it.
// (The TurboFloat stand-in has no call to store the server address, so the dialog asks for none.)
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
