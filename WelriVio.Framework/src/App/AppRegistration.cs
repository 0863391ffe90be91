using Weltador.Cloud.Client;
using WelriVio.AppData.Database;
using WelriVio.AppData.Model;
using WelriVio.UI.Images;
using WelriVio.Utility;
using System;
using Unity;

namespace WelriVio.Framework.App
{
    public abstract class AppRegistration
    {
        /// <summary>
        /// This is the name displayed in various outputs, such as in the cloud "Installed components" page.
        /// We want this to be a user friendly name, such as "WELTADOR Grial", while the <see cref="AppName"/> is
        /// a more technical name that should match whatever app name the client identify themselves as in
        /// request headers to the Cloud.
        /// </summary>
        public abstract string Name { get; }
        /// <summary>
        /// The same value is sent as both AppName and PackageName.
        /// </summary>
        public abstract string AppName { get; }

        public string DisplayVersion
        {
            get
            {
                // The version comes from the framework, not from the individual app.
                return string.Join(".",
                    ApplicationInfo.FrameworkVersion.Major,
                    ApplicationInfo.FrameworkVersion.Minor,
                    ApplicationInfo.FrameworkVersion.Build,
                    ApplicationInfo.FrameworkVersion.Revision);
            }
        }
        public abstract UmaImage AppLogo { get; }

        public virtual ClientInfo GetClientInfo()
        {
            return new ClientInfo
            {
                ApplicationId = ApplicationInfo.ApplicationId,
                AppVersion = DisplayVersion,
                ClientAppVendor = "WELTADOR",
                AppName = AppName,
                PackageName = AppName
            };
        }

        public abstract string AuthenticationRedirectUri { get; }

        /// <summary>
        /// A hook for subclasses. The base adds no registrations.
        /// </summary>
        public virtual void ApplyRegistrations(IUnityContainer container) { }

        public UmaImage CreateAppMenuIcon()
        {
            // The default menu icon is the logo tinted white.
            return AppLogo.NewWithColor(UmaColors.White);
        }

        public UmaImage CreateAppMenuIcon(UmaColor umaColor)
        {
            return AppLogo.NewWithColor(umaColor);
        }

        /// <summary>
        /// Subclasses override this to use a different data context.
        /// </summary>
        public virtual Type DatabaseControllerType { get; } = typeof(DatabaseController<FwDataContext>);
    }
}
