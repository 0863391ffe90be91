/*
 * Lets the user edit and resend a failed transition in a form shown as a separate activity.
 * HandleFailedTransition starts it from the current UmaActivity, passes the transition and meta
 * model as extra data and awaits its result. OnCreate builds TransitionEditorData from them and
 * shows its form. The Send action sets the result and finishes only after a successful send.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using WelriVio.Database;
using WelriVio.Framework.Data;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Forms;
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.Dialogs;

#nullable disable

[Activity]
public class TransitionEditorDialog : FormActivity
{
    public override bool ShowNavigationMenu { get; } = false;

    private FormLayout _formLayout;
    private TransitionEditorData _data;

    public static async Task<bool> HandleFailedTransition(IActivityService activityService, TransitionData transition, IMetaModel metaModel)
    {
        UmaActivity activity = activityService.CurrentActivity as UmaActivity;

        Intent intent = new Intent(activity, typeof(TransitionEditorDialog));
        // The array order is a contract with OnCreate, which reads the transition at index 0 and
        // the meta model at index 1.
        var result = await activity.StartActivityForResultAsync(intent, new object[] { transition, metaModel });

        // True only when the activity finished with Ok, which it sets after Send succeeds; any
        // other result code gives false.
        return result.ResultCode == global::Android.App.Result.Ok;
    }

    public TransitionEditorDialog() { }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        Title = Strings.EditTransaction;

        object[] data = GetIntentAsyncExtraData() as object[];
        TransitionData transition = data[0] as TransitionData;
        IMetaModel _metaModel = data[1] as IMetaModel;

        _data = new TransitionEditorData(transition, _metaModel);

        SetContentView(Resource.Layout.TransactionEditor);

        _formLayout = (FormLayout)FindViewById(Resource.Id.Form);
        _formLayout.Form = _data.Form;

        // Order 1 is how OnOptionsItemSelected recognises this action.
        AddActionMenuItem(new ActionMenuItem(Strings.Send)
        {
            ShowAsAction = ShowAsAction.Always,
            Order = 1,
            AutomationIdentifier = AutomationIdentifiers.SendButton,
            IsHeaderText = true
        });
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        // The base handling still runs right after the send starts, because SendButton_Clicked is
        // not awaited.
        if (item.Order == 1)
        {
            SendButton_Clicked();
        }

        return base.OnOptionsItemSelected(item);
    }

    private async void SendButton_Clicked()
    {
        // Finish runs only after Send completes; when Send fails, the error is shown and the
        // activity stays open.
        try
        {
            await _data.Send();
            SetResult(Result.Ok);
            Finish();
        }
        catch (Exception exception)
        {
            await Resolver.Resolve<IDialogService>().Alert(Strings.Error, exception.Message);
        }
    }
}
