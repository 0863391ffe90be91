/*
 * Declares the bindable state of a sync status control: a fill brush, state and status texts, plus
 * an enabled flag and a command for retrying.
 */
#region Using Directives

using System.Windows.Input;

using Windows.UI.Xaml.Media;

#endregion Using Directives

namespace WelriVio.Framework.UI.Pages
{
    public interface ISyncUserControlViewModel
    {
        Brush Fill { get; set; }

        string State { get; set; }

        string SyncStatus { get; set; }

        string SyncStatusDetail { get; set; }

        bool RetryButtonIsEnabled { get; set; }

        ICommand RetryButtonCommand { get; set; }
    }
}
