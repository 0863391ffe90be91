/*
 * Holds the bindable values of a sync status control: a state string, status and detail text, a
 * fill brush and a retry command, each stored through SetProperty. The retry button's enabled flag
 * also drives its opacity, and its text comes from a resource string.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Windows.UI.Xaml.Media;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Pages
{
    public class SyncUserControlViewModel : ViewModelBase, ISyncUserControlViewModel
    {
        private string _state;
        private string _syncStatus;
        private string _syncStatusDetail;
        private bool _retryButtonIsEnabled;
        private double _retryButtonOpacity;
        private ICommand _retryButtonCommand;
        private Brush _fill;

        public SyncUserControlViewModel()
        {
        }

        public Brush Fill
        {
            get { return _fill; }
            set { SetProperty(ref _fill, value); }
        }

        public string State
        {
            get { return _state; }
            set { SetProperty(ref _state, value); }
        }

        public string SyncStatus
        {
            get { return _syncStatus; }
            set { SetProperty(ref _syncStatus, value); }
        }

        public string SyncStatusDetail
        {
            get { return _syncStatusDetail; }
            set { SetProperty(ref _syncStatusDetail, value); }
        }

        public string RetryButtonText
        {
            // Read-only with no backing field, so the text is looked up in the resources on each
            // read.
            get { return WelriVio.UI.Properties.Resources.RetryFailingTransactions; }
        }

        public bool RetryButtonIsEnabled
        {
            get { return _retryButtonIsEnabled; }
            set 
            {
                SetProperty(ref _retryButtonIsEnabled, value);
                // Opacity follows the flag, 1 for true and 0 for false, so a disabled retry button
                // is hidden. A later direct set of RetryButtonOpacity overrides this until the
                // flag is set again.
                RetryButtonOpacity = value ? 1 : 0;
            }
        }

        public double RetryButtonOpacity
        {
            get { return _retryButtonOpacity; }
            set { SetProperty(ref _retryButtonOpacity, value); }
        }

        public ICommand RetryButtonCommand
        {
            get { return _retryButtonCommand; }
            set { SetProperty(ref _retryButtonCommand, value); }
        }
    }
}
