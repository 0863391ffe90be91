/*
 * Asks the user for a new password and applies it through the app. Show displays the dialog and
 * awaits the Result set by a button or by cancel. A Logout choice returns at once, while a new
 * password is passed to ITouchApp.ChangePassword. If that throws, the error message is alerted and
 * the dialog is shown again; Cancel, or a missing app or dialog service, yields Cancel.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.App;
using WelriVio.Framework.Data;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using Strings = WelriVio.Localization.Strings;

namespace WelriVio.Framework.UI.Dialogs;

public class ChangePasswordDialog : UmaResultDialog<ChangePasswordDialog.Result>
{
    public enum Status
    {
        Cancel,
        Logout,
        ChangePassword
    }

    public struct Result
    {
        public readonly Status Status;
        public readonly string? NewPassword;

        public Result(Status status, string? newPassword = null)
        {
            Status = status;
            NewPassword = newPassword;
        }
    }

    public static async Task<ChangePasswordDialogResult> Show(ITouchApp app)
    {
        // The resolved service must be the concrete DialogService because ShowDialogForResult is
        // called on that type.
        if (Resolver.Resolve<IDialogService>() is not DialogService dialogService || app is null)
        {
            return ChangePasswordDialogResult.Cancel;
        }

        bool restart;
        do
        {
            restart = false;

            var result = await dialogService.ShowDialogForResult<Result, ChangePasswordDialog>("changePasswordDialog");

            // Cancel matches no case and leaves restart false, so the loop ends and Cancel is
            // returned.
            switch (result.Status)
            {
                case Status.Logout:
                    return ChangePasswordDialogResult.Logout;
                case Status.ChangePassword:
                    try
                    {
                        await app.ChangePassword(result.NewPassword!);
                        return ChangePasswordDialogResult.PasswordChanged;
                    }
                    catch (Exception exception)
                    {
                        await dialogService.Alert(exception.Message);
                        restart = true;
                        break;
                    }
            }
        } while (restart);

        return ChangePasswordDialogResult.Cancel;
    }

    private Button? _buttonOk;
    private EditText? _editTextPassword;

    /// <summary>
    /// OK starts disabled and is enabled once the field holds text, so a ChangePassword result
    /// never carries an empty password. Setting Cancelable to false stops the back key and outside
    /// touches from dismissing the dialog.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
    {
        SetupDialog(Dialog, (int)DialogFragmentStyle.NoTitle);

        var view = inflater.Inflate(Resource.Layout.ChangePasswordDialog, container, false);

        view.FindViewById<TextView>(Resource.Id.password_changed_message).Text = Strings.PasswordHasChanged;
        _editTextPassword = view.FindViewById<EditText>(Resource.Id.password);
        _editTextPassword.Text = string.Empty;
        _editTextPassword.AfterTextChanged += EditTextPassword_AfterTextChanged;

        var buttonLogout = view.FindViewById<Button>(Resource.Id.button_logout);
        buttonLogout.Text = Strings.Logout;
        buttonLogout.Click += ButtonLogout_Click;

        _buttonOk = view.FindViewById<Button>(Resource.Id.button_ok);
        _buttonOk.Text = Strings.Ok;
        _buttonOk.Click += ButtonOK_Click;
        _buttonOk.Enabled = false;

        Cancelable = false;

        return view;
    }

    private void EditTextPassword_AfterTextChanged(object? sender, Android.Text.AfterTextChangedEventArgs e)
    {
        _buttonOk!.Enabled = _editTextPassword!.Text.Length > 0;
    }

    /// <summary>
    /// Each button dismisses the dialog first and then reports its choice through OnDismissed.
    /// </summary>
    private void ButtonLogout_Click(object? sender, EventArgs e)
    {
        Dismiss();
        OnDismissed(new Result(Status.Logout));
    }

    private void ButtonOK_Click(object? sender, EventArgs e)
    {
        Dismiss();
        OnDismissed(new Result(Status.ChangePassword, _editTextPassword!.Text));
    }

    /// <summary>
    /// Still reports Cancel if the dialog is cancelled even though Cancelable is false.
    /// </summary>
    public override void OnCancel(IDialogInterface dialog)
    {
        base.OnCancel(dialog);
        OnDismissed(new Result(Status.Cancel));
    }
}
