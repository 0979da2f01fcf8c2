// Stand-in for the receiver driver framework's driver manager (Brimeto.Ssi.DriverManagement). On
// the device it checks the app's ISV licence and then offers the installed drivers; here the
// licence check always refuses, so no driver is ever offered.
using System;
using Brimeto.Ssi.Core.Portable;

namespace Brimeto.Ssi.DriverManagement
{
    public interface IDriverManager
    {
    }

    public class DriverLicenseException : Exception
    {
        public DriverLicenseException(string message)
            : base(message)
        {
        }
    }
}

namespace Brimeto.Ssi.DriverManagement.Portable
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Brimeto.Ssi.DriverManagement.Android
{
    /// <summary>
    /// Start checks the ISV details it was made with. No licence can be had here, so it raises
    /// LicenseException and never NewDriver.
    /// </summary>
    public class DriverManager : IDriverManager
    {
        private readonly IsvDetails _isvDetails;

        public DriverManager(IsvDetails isvDetails)
        {
            _isvDetails = isvDetails;
        }

        public event EventHandler<Exception> LicenseException;

        public event EventHandler<NewDriverEventArgs> NewDriver;

        public void Start()
        {
            var handler = LicenseException;
            if (handler != null)
            {
                handler(this, new DriverLicenseException(string.Format("No driver licence is issued to {0} ({1})", _isvDetails.Name, _isvDetails.Id)));
            }
        }
    }
}
