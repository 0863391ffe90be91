/*
 * Fragment that lists documents from a DocumentListPage, falling back to a resolved page when none
 * is passed. It binds the page's items to the list in the constructor and copies the page title
 * into the activity title. It shows the progress bar while the list data is updating and writes
 * each tapped item back as the list data's selected item. The constructor's subscriptions are
 * removed in OnDestroy.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using WelriVio.Framework.UI.Pages;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Lists;

namespace WelriVio.Framework.UI.Attachments
{
    public class DocumentListFragment : ListFragment<DocumentListItem>
    {
        private readonly DocumentListPage _page;

        public override string Title => _page.Title;

        public DocumentListFragment(DocumentListPage page)
        {
            // A null page falls back to a DocumentListPage resolved from the container.
            _page = page ?? Resolver.Resolve<DocumentListPage>();
            Adapter = new AttachmentsListAdapter<DocumentListItem>();
            RetainInstance = true;

            Items = _page.ListData.Items;

            _page.PropertyChanged += Page_PropertyChanged;
            _page.ListData.PropertyChanged += ListData_PropertyChanged;
        }

        protected override void OnItemSelected(DocumentListItem item)
        {
            base.OnItemSelected(item);
            // The base handling runs first, then the selection is recorded on the shared list
            // data.
            _page.ListData.SelectedItem = item;
        }

        private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PageBase.Title))
            {
                // With no activity attached the title update is skipped. OnResume sets the title
                // again.
                if (Activity != null) Activity.Title = _page?.Title;
            }
        }

        private void ListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ListDataBase<DocumentListItem>.IsUpdatingItems))
            {
                UpdateProgressBarState();
            }
        }

        private void UpdateProgressBarState()
        {
            // Gone rather than Invisible, so the bar takes no space when no update is running.
            ProgressBar.Visibility = _page.ListData.IsUpdatingItems ? ViewStates.Visible : ViewStates.Gone;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Both are synced on each resume because the handlers react only to later changes.
            UpdateProgressBarState();
            Activity.Title = _page?.Title;
        }

        public override void OnDestroy()
        {
            _page.PropertyChanged -= Page_PropertyChanged;
            _page.ListData.PropertyChanged -= ListData_PropertyChanged;
            base.OnDestroy();
        }
    }
}
