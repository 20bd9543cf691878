// Stands in for wyDay's TurboFloat client (wyDay.TF): the floating licence server cannot be reached here, so every lease request is refused.
using System;

namespace wyDay.TF
{
    public class TurboFloat
    {
        private readonly string versionGuid;

        public TurboFloat(string versionGuid, object options)
        {
            this.versionGuid = versionGuid;
        }

        /// <summary>Raised when a held lease changes; no lease is ever held here.</summary>
        public event EventHandler<StatusArgs> LeaseChange
        {
            add { }
            remove { }
        }

        /// <summary>Always refuses: no floating licence server answers here.</summary>
        public void RequestLease()
        {
            throw new TurboFloatException("The floating licence server refused the lease request.");
        }

        public void DropLease()
        {
        }

        public string GetFeatureValue(string featureName, string defaultValue)
        {
            return "";
        }

        public static void Cleanup()
        {
        }
    }

    public class StatusArgs : EventArgs
    {
    }

    public class TurboFloatException : Exception
    {
        public TurboFloatException(string message) : base(message)
        {
        }
    }

    public class InternetException : TurboFloatException
    {
        public InternetException(string message) : base(message)
        {
        }
    }

    public class WrongServerProductException : TurboFloatException
    {
        public WrongServerProductException(string message) : base(message)
        {
        }
    }

    public class ServerException : TurboFloatException
    {
        public ServerException(string message) : base(message)
        {
        }
    }

    public class LeaseExistsException : TurboFloatException
    {
        public LeaseExistsException(string message) : base(message)
        {
        }
    }
}

namespace wyDay.TF.ClientProviders
{
    // Imported by FloatLicence.cs; nothing from it is used.
    public static class NamespaceAnchor
    {
    }
}

namespace wyDay.TF.ClientProviders.AESendDataLite
{
    // Imported by FloatLicence.cs; nothing from it is used.
    public static class NamespaceAnchor
    {
    }
}
