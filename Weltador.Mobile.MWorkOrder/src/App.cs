using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder {
    /// <summary>
    /// The application class is instantiated prior to that of any other for an application.
    /// As such, it is used to initialise application-wide state and services.
    /// </summary>
    [Application(Theme = "@style/Theme.MWO.NoActionBar", Icon = "@mipmap/ic_launcher")]
    public class App : Application {
        #region Private Fields

        /// <summary>
        /// Holds the shared core created in OnCreate; null before then.
        /// </summary>
        private IMWOApplication _app;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// This constructor signature is required by Xamarin.Android so the runtime can wrap the
        /// existing Java application object.
        /// </summary>
        public App(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
            //force all platform services to initialise, or else App.OnCreate() can be called before they have been initialised.
            PlatformServicesAndroid.Initialize();
        }

        #endregion Constructor

        #region Public Properties

        public static BuildVersionCodes AppVersion { get; private set; }

        #endregion Public Properties

        #region Override Methods

        public override void OnCreate() {
            base.OnCreate();

            // Create the core before handing it to the resolver, since the handler cast expects
            // the created object to implement WelriVio.Framework.IResolver; if it does not, the cast
            // throws and startup fails.
            _app = MWOApplication.Create(this);
            //Resolver.Handler is required for platform-specific assemblies, such as WelriVio.UI.Android, that do not have access to the UI application.
            WelriVio.Framework.Resolver.Handler = (WelriVio.Framework.IResolver)_app;

            // Set last, so it stays at its default value until OnCreate has run.
            AppVersion = Build.VERSION.SdkInt;
        }

        public override void OnTerminate() {
            base.OnTerminate();
        }

        #endregion Override Methods
    }
}
