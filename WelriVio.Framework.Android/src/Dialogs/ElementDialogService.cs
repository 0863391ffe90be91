/*
 * Opens an ElementDialog through the shared DialogService as an ElementDialogFragment with the
 * dialog's title, hands the dialog to the fragment before showing it, and awaits its
 * ExecuteResult.
 */
using WelriVio.AppData.Execution;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Dialogs
{
    internal class ElementDialogService : IElementDialogService
    {
        public async Task<ExecuteResult> ShowAsync(ElementDialog dialog) =>
            await ((Resolver.Resolve<IDialogService>() as DialogService)
            .ShowDialogForResult<ExecuteResult, ElementDialogFragment>(dialog.Title,
            (ElementDialogFragment elementDialog) => elementDialog.ElementDialog = dialog, false));
    }
}
