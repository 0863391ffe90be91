/*
 * Shows an element dialog asynchronously and returns its execute result.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Execution;
using WelriVio.UI.Dialogs;

namespace WelriVio.Framework.UI.Dialogs
{
    public interface IElementDialogService
    {
        Task<ExecuteResult> ShowAsync(ElementDialog dialog);
    }
}
