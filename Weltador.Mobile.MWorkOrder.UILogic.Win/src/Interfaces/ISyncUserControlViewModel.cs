/*
 * Sync status display state: a fill brush, a state string, and status text with detail.
 */
using Windows.UI.Xaml.Media;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces
{
    public interface ISyncUserControlViewModel
    {
        Brush Fill { get; set; }
        string State { get; set; }
        string SyncStatus { get; set; }

        string SyncStatusDetail { get; set; }
    }
}
