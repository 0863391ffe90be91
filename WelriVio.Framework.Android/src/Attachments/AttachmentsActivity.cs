/*
 * Shows a page with up to two tabs, one for media attachments and one for document attachments,
 * each backed by its own list data object. On creation the activity takes the list data carried
 * over from a configuration change, or resolves a new pair, and stores both in a view model.
 * Navigation loads both lists from the navigation parameter and then rebuilds the tabs from each
 * list's access flag. Tab titles follow each list's Title through PropertyChanged handlers that
 * are attached only between OnResume and OnPause.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;

using AndroidX.Fragment.App;
using AndroidX.Lifecycle;

using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.UI.Navigation;

namespace WelriVio.Framework.UI.Attachments
{
    [WelriVio.UI.Navigation.Page("Attachments")]
    [Activity(Label = "AttachmentsActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class AttachmentsActivity : SessionTabActivity, INavigatedTo, IActivable
    {
        /// <summary>
        /// Derives from Java.Lang.Object because LastCustomNonConfigurationInstance is typed as a
        /// Java object; it carries the media and document list data together as one value.
        /// </summary>
        private sealed class ActivityData : Java.Lang.Object
        {
            public MediaListData Media { get; }

            public DocumentsListData Documents { get; }

            public ActivityData(MediaListData media, DocumentsListData documents)
            {
                Media = media;
                Documents = documents;
            }
        }

        private class AttachmentActivityViewModel : ViewModel
        {
            private bool _isActive;

            public bool IsActive
            {
                get => _isActive;

                // The setter writes through to both lists, so Media and Documents must be assigned
                // before IsActive is set; OnCreateWithSession assigns them right after it obtains
                // the view model.
                set
                {
                    _isActive = value;

                    Media.IsActive = value;
                    Documents.IsActive = value;
                }
            }

            public MediaListData Media { get; set; }

            public DocumentsListData Documents { get; set; }
        }

        private AttachmentActivityViewModel _viewModel;

        private MediaListTabView _mediaView;
        private DocumentsListTabView _documentsView;

        #region INavigatedTo

        /// <summary>
        /// Gets or sets whether this view is active
        /// </summary>
        public bool IsActive
        {
            get => _viewModel.IsActive;
            set => _viewModel.IsActive = value;
        }

        #endregion

        /// <summary>
        /// Called when creating the activity
        /// </summary>
        /// <param name="savedInstanceState">The <see cref="Android.OS.Bundle"/></param>
        protected override void OnCreateWithSession(Android.OS.Bundle savedInstanceState)
        {
            // Reuses the list data handed over when the activity is recreated, so loaded lists are
            // not lost; otherwise a fresh pair comes from the resolver.
            var data = LastCustomNonConfigurationInstance as ActivityData;
            if (data == null)
            {
                data = Resolver.Resolve<ActivityData>();
            }

            // The view model is scoped to this activity, and Media and Documents are reassigned on
            // every creation so that it always points at the data used here.
            _viewModel = ViewModelProviders.Of(this).Get(Java.Lang.Class.FromType(typeof(AttachmentActivityViewModel))) as AttachmentActivityViewModel;
            _viewModel.Media = data.Media;
            _viewModel.Documents = data.Documents;

            // _viewModel is assigned before the base call, so the IsActive property, which
            // dereferences it, works from here on.
            base.OnCreateWithSession(savedInstanceState);

            Title = Strings.Attachments;
        }

        /// <summary>
        /// Left empty because tabs are built in UpdateTabs, and only once both lists have loaded.
        /// </summary>
        public override void SetupTabs()
        {
        }

        /// <summary>
        /// Passed to AddTab as the creation callback; it gives the new tab view the shared media
        /// data.
        /// </summary>
        private void OnCreateMediaListTabView(MediaListTabView mediaView)
        {
            _mediaView = mediaView;
            _mediaView.Media = _viewModel.Media;
        }

        private void OnCreateDocumentsListTabView(DocumentsListTabView documentsView)
        {
            _documentsView = documentsView;
            _documentsView.Documents = _viewModel.Documents;
        }

        /// <summary>
        /// A Refresh keeps the existing tabs and only updates both lists; any other mode reads an
        /// AttachmentNavParam, loads both lists concurrently and rebuilds the tabs after both loads
        /// finish.
        /// </summary>
        public async void OnNavigatedTo(NavigatedToArgs args)
        {
            if (args.NavigationMode == NavigationMode.Refresh)
            {
                // The tasks returned by UpdateAsync are not awaited, so this branch returns
                // immediately.
                _viewModel.Media.UpdateAsync();
                _viewModel.Documents.UpdateAsync();
            }
            else
            {
                var param = NavigationParameter.FromNavigationParameter<AttachmentNavParam>(args.Parameter);

                var loadMedia = _viewModel.Media.Load(param);
                var loadDocuments = _viewModel.Documents.Load(param);
                await Task.WhenAll(loadMedia, loadDocuments);

                // Runs after both loads, so the CanAccess flags read in UpdateTabs are the ones
                // set after loading.
                UpdateTabs();
            }
        }

        /// <summary>
        /// Clears all tabs and adds one per list whose access flag is true, which gives zero, one
        /// or two tabs.
        /// </summary>
        private void UpdateTabs()
        {
            ClearTabs();

            if (_viewModel.Media.CanAccessMedia)
            {
                AddTab<MediaListTabView>(_viewModel.Media.Title, 0, OnCreateMediaListTabView);
            }
            if (_viewModel.Documents.CanAccessDocuments)
            {
                AddTab<DocumentsListTabView>(_viewModel.Documents.Title, 0, OnCreateDocumentsListTabView);
            }
        }

        /// <summary>
        /// Titles are pushed again on resume to catch any Title change raised while the handlers
        /// were detached.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            _viewModel.Media.PropertyChanged += Media_PropertyChanged;
            _viewModel.Documents.PropertyChanged += Documents_PropertyChanged;

            UpdateMediaTitle();
            UpdateDocumentsTitle();
        }

        protected override void OnPause()
        {
            _viewModel.Media.PropertyChanged -= Media_PropertyChanged;
            _viewModel.Documents.PropertyChanged -= Documents_PropertyChanged;

            base.OnPause();
        }

        /// <summary>
        /// Only Title changes are handled; the activity ignores all other property changes.
        /// </summary>
        private void Media_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.Media.Title))
            {
                UpdateMediaTitle();
            }
        }

        private void Documents_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.Documents.Title))
            {
                UpdateDocumentsTitle();
            }
        }

        /// <summary>
        /// SetTabTitle finds the tab by its view type, so there is at most one tab of each type to
        /// update.
        /// </summary>
        private void UpdateMediaTitle()
        {
            SetTabTitle<MediaListTabView>(_viewModel.Media.Title);
        }

        private void UpdateDocumentsTitle()
        {
            SetTabTitle<DocumentsListTabView>(_viewModel.Documents.Title);
        }
    }
}
