/*
 * Shows the media list of one record. The constructor builds the list data from the page's
 * services. Loading the page loads that list from the navigation parameter and then copies the
 * list's title into the page title.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Media;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
    /// <summary>
    /// Page that lists the pictures attached to one record; the title follows the list.
    /// </summary>
    public class MediaListPage : Pages.PageBase
    {
        public const string PageName = "MediaListPage";

        public MediaListData ListData { get; }

        public MediaListPage(IEventAggregator eventAggregator, IDialogService dialogService, IMediaHandler mediaHandler, INavigator navigator)
            : base(eventAggregator, dialogService)
        {
            Name = PageName;
            Classification = PageClassification.MediaList;
            ListData = new MediaListData(eventAggregator, mediaHandler, navigator);
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            // A parameter that is not an AttachmentNavParam reaches Load as null.
            await ListData.Load(parameter as AttachmentNavParam);
            // Read only after Load has finished, so the page title matches the list that was
            // loaded.
            Title = ListData.Title;
            // The page reports success whenever Load completes without throwing.
            return true;
        }
    }
}
