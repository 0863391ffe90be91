/*
 * Lists the pictures of the record given as a navigation parameter and opens the picture form
 * modally, either for a selected item or empty for Add New. Access is checked per entity through
 * the media handler: without access the list stays empty and Add New stays disabled. While the
 * list is active it listens for media status events on the UI thread and updates the matching
 * items, so upload and download progress shows without a reload.
 */
using System;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Media;
using WelriVio.Framework.UI.Lists;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Localization;
using WelriVio.Services.Attachments.Media;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// The pictures of one record; an item opens its details, Add New opens an empty one.
    /// Follows upload and download progress while active.
    /// </summary>
    public sealed class MediaListData : ListData<MediaListItem>, INavigatedTo
    {
        private readonly IMediaHandler _mediaHandler;
        private readonly INavigator _navigator;
        private string _title;
        private bool _canAccessMedia;
        private AttachmentNavParam _navParam;

        public MediaListData(IEventAggregator eventAggregator, IMediaHandler mediaHandler, INavigator navigator) : base(eventAggregator)
        {
            _mediaHandler = mediaHandler;
            _navigator = navigator;
            Title = Strings.Image;
            AddNew = Command.FromMethod(OnAddNew);
            // Disabled until Load confirms media access for the entity.
            AddNew.IsEnabled = false;
        }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        public bool CanAccessMedia
        {
            get => _canAccessMedia;
            private set => SetProperty(ref _canAccessMedia, value);
        }

        public Command AddNew { get; }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Subscribing only while active, and unsubscribing when inactive, keeps status events
            // from reaching a list that is not shown.
            if (IsActive)
                EventAggregator.GetEvent<MediaStatusChangedEvent>().Subscribe(OnMediaStatusChanged, ThreadOption.UIThread);
            else
                EventAggregator.GetEvent<MediaStatusChangedEvent>().Unsubscribe(OnMediaStatusChanged);
        }

        public async void OnNavigatedTo(NavigatedToArgs args)
        {
            await Load(NavigationParameter.FromNavigationParameter<AttachmentNavParam>(args.Parameter));
        }

        public async Task Load(AttachmentNavParam navParam)
        {
            _navParam = navParam;
            // Access is false for a null parameter; otherwise the handler decides it per entity
            // name.
            CanAccessMedia = _navParam != null && await _mediaHandler.IsEnabledFor(_navParam.EntityName);
            AddNew.IsEnabled = CanAccessMedia;
            await UpdateAsync();
        }

        protected override async Task OnUpdateAsync()
        {
            // Refresh is deferred so that clearing and refilling the items produces one refresh at
            // the end instead of one per item.
            using (Items.DeferRefresh())
            {
                Items.Clear();
                if (_navParam != null && CanAccessMedia)
                {
                    foreach (var media in await _mediaHandler.GetMediaAsync(_navParam.EntityName, _navParam.KeyRef))
                    {
                        Items.Add(new MediaListItem(media.Library, media.MediaItem));
                    }
                }

                // The count is appended to the title; for example, three pictures give the Image
                // text followed by (3). A list without access shows (0).
                Title = Strings.Image + " (" + Items.Count + ")";
            }
        }

        protected override bool OnMatchSearchTerm(MediaListItem item)
        {
            // An item matches when the search term occurs, ignoring case under the current
            // culture, in its description or its status label.
            return (item.Description != null && item.Description.IndexOf(SearchTerm, 0, StringComparison.CurrentCultureIgnoreCase) >= 0) ||
                   (item.StatusLabel != null && item.StatusLabel.IndexOf(SearchTerm, 0, StringComparison.CurrentCultureIgnoreCase) >= 0);
        }

        private void OnAddNew()
        {
            if (_navParam != null && CanAccessMedia)
            {
                // The parameter has no media row id, so the picture form opens in add mode.
                _navigator.NavigateToAsync(FrameworkLocations.MediaDetails, new MediaNavParam(_navParam.EntityName, _navParam.KeyRef), NavigationMode.PushModal);
            }
        }

        protected override void OnSelectedItemChanged()
        {
            base.OnSelectedItemChanged();

            if (SelectedItem != null && CanAccessMedia)
            {
                // The parameter carries the selected item's row id, so the picture form opens that
                // existing picture read-only.
                var parameter = new MediaNavParam(_navParam.EntityName, _navParam.KeyRef, SelectedItem.MediaItem.RowId);
                _navigator.NavigateToAsync(FrameworkLocations.MediaDetails, parameter, NavigationMode.PushModal);
            }
        }

        private void OnMediaStatusChanged(MediaStatusChangedEventArgs args)
        {
            foreach (var item in Items)
            {
                if (item.MediaItem.RowId == args.MediaItemRowId)
                {
                    // Both the stored row and the list item are updated, so the row holds the new
                    // status as well as the displayed label.
                    item.MediaItem.AttachmentStatus = args.Status;
                    item.Status = args.Status;
                }
            }
        }
    }
}
