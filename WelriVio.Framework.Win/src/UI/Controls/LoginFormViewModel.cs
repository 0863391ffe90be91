/*
 * Drives the login screen by choosing which of the try-me, connect and login buttons to show and
 * by running each button's asynchronous action through the base class's Login, TryMe, Connect and
 * Deactivate methods. Whenever the dev-scaffold, password-entered or system-id-entered state
 * changes, and on navigation, the three visibility flags are recomputed in a fixed order because
 * each one reads the flags set before it. Login and Connect first install a WindowsOpenId
 * authenticator built from the current SystemId and ServiceUrl. Deactivate and Connect recompute
 * the flags once their awaited work has finished.
 */
using WelriVio.Framework.Data;
using WelriVio.Framework.Properties;
using WelriVio.UI;
using WelriVio.UI.Services;
using WelriVio.Utility;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriVio.Framework.Services;

namespace WelriVio.Framework.UI.Controls
{
   public class LoginFormViewModel : LoginFormData
   {
      private string _title;
      private string _errorMessage;
      private IDialogService _dialogService;

      public ICommand DeactivateCommand { get; private set; }
      public ICommand AboutCommand { get; set; }
      public ICommand LoginCommand { get; private set; }
      public ICommand TryMeCommand { get; private set; }
      public ICommand ConnectCommand { get; private set; }
      public string Title
      {
         get { return _title; }
         set { SetProperty(ref _title, value, nameof(Title)); }
      }
      public string ErrorMessage
      {
         get { return _errorMessage; }
         set { SetProperty(ref _errorMessage, value, nameof(ErrorMessage)); }
      }  
      /// <summary>
      /// This is a plain auto-property, so setting it does not recompute visibility; the new value
      /// takes effect at the next recompute, such as the one in OnNavigatedTo.
      /// </summary>
      public bool TryMeModeAvailable { get; set; }
     
      public LoginFormViewModel(ITouchApp app, ILogger logger, ISettings appSettings, IDialogService dialogService)
         : base(app, logger, appSettings, dialogService)
      {
         LoginCommand = Command.FromAsyncMethod(OnLoginCommand);
         TryMeCommand = Command.FromAsyncMethod(OnTryMeCommand);
         DeactivateCommand = Command.FromAsyncMethod(OnDeactivateCommand);
         ConnectCommand = Command.FromAsyncMethod(OnConnectCommand);
         Form.LayoutVariant = "Regular";
         PasswordEnteredChanged += LoginFormViewModel_PasswordEnteredChanged;
         DevScaffoldEnabledChanged += LoginFormViewModel_DevScaffoldEnabledChanged;
         SystemIdEnteredChanged += LoginFormViewModel_SystemIdEnteredChanged;
         // The order matters: Connect reads IsTryMeVisible and Login reads both other flags. At
         // construction TryMeModeAvailable still holds its default false, so try-me starts hidden.
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
         _dialogService = dialogService;
      }

      private void LoginFormViewModel_DevScaffoldEnabledChanged(object sender, EventArgs e)
      {
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
      }

      private void LoginFormViewModel_PasswordEnteredChanged(object sender, EventArgs e)
      {
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
      }

      private void LoginFormViewModel_SystemIdEnteredChanged(object sender, System.EventArgs e)
      {
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
      }

      private void SetTryMeButtonVisibility()
      {
         IsTryMeVisible = !DevScaffold && TryMeModeAvailable && ShowTryMeButton;
      }

      private void SetLoginButtonVisibility()
      {
         // Login shows only when neither other button does: for example, with IsConnected true and
         // try-me hidden, Connect is hidden and Login becomes visible.
         IsLoginVisible = !IsTryMeVisible && !IsConnectVisible;
      }

      private void SetConnectButtonVisibility()
      {
         // Try-me takes precedence over Connect: with DevScaffold false, TryMeModeAvailable true
         // and ShowTryMeButton true, try-me is shown and Connect and Login are both hidden.
         IsConnectVisible = !IsConnected && !DevScaffold && !IsTryMeVisible;
      }

      public async void OnNavigatedTo(object navigationParameter)
      {
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
         // Only a string parameter raises an alert, and its text becomes the body under the
         // LoginError title; any other parameter only refreshes the buttons.
         if (navigationParameter is string navParam && _dialogService != null)
         {
            await _dialogService.Alert(Resources.LoginError, navParam);
         }
      }

      private async Task OnLoginCommand()
      {
         ErrorMessage = null;
         // The authenticator is rebuilt before every attempt so that the login uses the SystemId
         // and ServiceUrl currently entered in the form.
         PlatformServices.OpenIdAuthenticator = new WindowsOpenId(SystemId, ServiceUrl);
         await Login();
      }
      public async Task OnTryMeCommand()
      {
         await TryMe();
      }
      public async Task OnDeactivateCommand()
      {
         // The flags are recomputed only after Deactivate completes, so the buttons reflect the
         // state it leaves behind.
         await Deactivate();
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
      }

      public async Task OnConnectCommand()
      {
         PlatformServices.OpenIdAuthenticator = new WindowsOpenId(SystemId, ServiceUrl);
         await Connect();
         SetTryMeButtonVisibility();
         SetConnectButtonVisibility();
         SetLoginButtonVisibility();
      }
   }
}
