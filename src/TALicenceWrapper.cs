// The licence wrapper: holds the FloatLicence and asks it for, or drops, the floating lease.
namespace LorraRex
{
    public class TALicenceWrapper
    {
        public TALicenceWrapper()
        {
            licence = new FloatLicence();
        }

        public FloatLicence licence { get; }

        /// <summary>
        /// Start-up check: reports the current status, so StatusChanged subscribers set the Activate / Deactivate buttons.
        /// A floating licence is active only while a lease is held, and none is held at start-up.
        /// </summary>
        public void CheckIfActivated()
        {
            licence.IsActivated = licence.IsActivated;
        }

        /// <summary>
        /// Requests a lease when none is held.
        /// </summary>
        public void GetLicense_Check()
        {
            if (!licence.IsActivated && AddinModule.CurrentInstance.showLicenseForm)
                licence.GetLicence();
        }

        /// <summary>
        /// Requests a lease (Activate button).
        /// </summary>
        public void GetLicense_NoCheck()
        {
            licence.GetLicence();
        }

        /// <summary>
        /// Gives the lease back (Deactivate button).
        /// </summary>
        public void Deactivate()
        {
            licence.DropLicence();
        }

        /// <summary>
        /// Gives the lease back when a workbook handler is released or the add-in closes.
        /// </summary>
        public void ReleaseTFLicense()
        {
            licence.DropLicence();
        }
    }
}
