/*
 * Prompts for an offline PIN code and returns what was entered. Show stores the message in a
 * static field that the next created view reads, shows the dialog and returns the Result's PIN.
 * Save is enabled only while OfflinePinCodeConfigurations accepts the text. The dialog cannot be
 * cancelled, so Save is the only way to close it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.Comm.TouchApps;
using WelriVio.Framework.Data;
using WelriVio.Localization;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using Strings = WelriVio.Localization.Strings;

namespace WelriVio.Framework.UI.Dialogs;

public class OfflinePinCodeDialog : UmaResultDialog<OfflinePinCodeDialog.Result>
{
    public struct Result
    {
        public readonly string NewPinCode;

        public Result(string newPinCode = null)
        {
            NewPinCode = newPinCode;
        }
    }

    private Button _buttonSave;
    private EditText _editTextPinCode;
    /// <summary>
    /// Shared by all instances. Show overwrites it only with a non-empty message, so an empty
    /// message keeps the text from the previous call.
    /// </summary>
    private static string _message;

    public static async Task<string> Show(string message)
    {
        IDialogService dialogService = Resolver.Resolve<IDialogService>();
        if (dialogService is not DialogService service)
        {
            // Returns an empty string when the resolved service is not the concrete DialogService.
            return string.Empty;
        }

        if (!string.IsNullOrEmpty(message))
        {
            _message = message;
        }

        var result = await service.ShowDialogForResult<Result, OfflinePinCodeDialog>("OfflinePinCodeDialog");

        try
        {
            return result.NewPinCode;
        }
        catch (Exception exception)
        {
            await service.Alert(exception.Message);
        }
        
        return string.Empty;
    }
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        SetupDialog(Dialog, (int)DialogFragmentStyle.NoTitle);
        View view = inflater.Inflate(Resource.Layout.OfflinePinCodeDialog, container, false);

        view.FindViewById<TextView>(Resource.Id.enter_pincode_message).Text = _message;

        _editTextPinCode = view.FindViewById<EditText>(Resource.Id.pincode);
        // Opens the keyboard along with the dialog; focus moves to the PIN field once the view
        // exists.
        Dialog.Window.SetSoftInputMode(SoftInput.StateVisible);
        _editTextPinCode.Text = string.Empty;
        _editTextPinCode.AfterTextChanged += EditTextPinCode_AfterTextChanged;

        _buttonSave = view.FindViewById<Button>(Resource.Id.button_save);
        _buttonSave.Text = Strings.Ok;
        _buttonSave.Click += ButtonSave_Click;
        _buttonSave.Enabled = false;

        Cancelable = false;
        return view;
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _editTextPinCode.RequestFocus();
    }

    /// <summary>
    /// Revalidates on every edit, so Save always follows the current text.
    /// </summary>
    private void EditTextPinCode_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
    {
        _buttonSave.Enabled = OfflinePinCodeConfigurations.ValidatePinCode(_editTextPinCode.Text);
    }

    private void ButtonSave_Click(object sender, EventArgs e)
    {
        Dismiss();
        OnDismissed(new Result(_editTextPinCode.Text));
    }
}
