/*
 * Fills in the device and client details this app sends through the TouchApps comms base. On
 * activation the carrier, brand and model are sent empty; the client info takes its application
 * id, name, package and version from the app's static details, with a fixed vendor and protocol
 * version.
 */
using WelriVio.Services.Comm.TouchApps;
using WelriVio.Utility;
using Weltador.Cloud.Client;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public class TouchAppsComms : TouchAppsCommsBase
    {
        private string _protocolVersion;

        public TouchAppsComms(ILogger logger) : base(logger)
        {
        }

        public TouchAppsComms(ILogger logger, string protocolVersion) : base(logger)
        {
            _protocolVersion = protocolVersion;
        }

        protected override void PrepareActivateResource(ActivateResource resource)
        {
            resource.Carrier = string.Empty;
            resource.Brand = string.Empty;
            resource.Model = string.Empty;
        }

        protected override ClientInfo GetClientInfo()
        {
            return new ClientInfo 
			{
				ApplicationId = ApplicationInfo.ApplicationId,
				AppName = MWOApplicationBase.AppName,
				PackageName = MWOApplicationBase.PackageName,
				AppVersion = ApplicationInfo.Version,
				ClientAppVendor = "WELTADOR",
				ProtocolVersion = "4.10",
			};
        }
    }
}
