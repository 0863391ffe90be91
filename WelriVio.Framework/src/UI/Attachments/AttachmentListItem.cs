using WelriVio.Data.Sync;
using WelriVio.UI.Observables;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// A document or picture in an attachments list: its description and where its file stands.
    /// </summary>
    public abstract class AttachmentListItem : ObservableBase
    {
        private AttachmentStatus _status;

        public abstract string Description { get; }

        public AttachmentStatus Status
        {
            get => _status;
            set
            {
                if (SetProperty(ref _status, value))
                {
                    OnPropertyChanged(nameof(StatusLabel));
                }
            }
        }

        public string StatusLabel => Status.ToLocalisedString();
    }
}
