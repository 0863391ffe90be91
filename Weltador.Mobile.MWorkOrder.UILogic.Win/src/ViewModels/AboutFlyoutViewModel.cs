/*
 * Backs an about flyout: the constructor formats the installed package version, sets a fixed
 * protocol version and wires a command that opens a resource-supplied link in another app.
 */
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI;
using WelriVio.UI.Observables;
using System;
using System.Windows.Input;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels
{
    public class AboutFlyoutViewModel : ViewModelBase
    {
        private string _version = string.Empty;
        private string _protocolVersion = string.Empty;

        public AboutFlyoutViewModel()
        {
            var v = Windows.ApplicationModel.Package.Current.Id.Version;
            Version = string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision);
            ProtocolVersion = "4.4";
            LaunchTOUCommand = Command.FromMethod(OnLaunchTOUCommand);
        }

        public string Version
        {
            get { return _version; }
            set
            {
                // Raises change notification only when the value differs, so bindings are not
                // refreshed on identical assignments.
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged(() => Version);
                }
            }
        }

        public string ProtocolVersion
        {
            get { return _protocolVersion; }
            set
            {
                if (_protocolVersion != value)
                {
                    _protocolVersion = value;
                    OnPropertyChanged(() => ProtocolVersion);
                }
            }
        }

        public ICommand LaunchTOUCommand { get; private set; }

        /// <summary>
        /// Async void, so callers cannot await it; the try keeps exceptions from building the Uri
        /// or launching inside this handler.
        /// </summary>
        private async void OnLaunchTOUCommand()
        {
            try
            {
                Uri uri = new Uri(Resources.AboutFlyout_BingTermsOfUseLinkAddress);
                var opt = new Windows.System.LauncherOptions();
                // Shows the system app picker instead of opening the default handler directly.
                opt.DisplayApplicationPicker = true;
                await Windows.System.Launcher.LaunchUriAsync(uri, opt);
            }
            catch (Exception e)
            {
                var message = e.Message;
            }
        }
    }
}
