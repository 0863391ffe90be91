/*
 * Shows the document list as a page. The constructor builds a DocumentsListData from the injected
 * services. LoadPageAsync passes the navigation parameter to it, waits for the load, then copies
 * the list's title onto the page.
 */
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
   public class DocumentListPage : Pages.PageBase
   {
      #region Constructors

      public DocumentListPage(IEventAggregator eventAggregator, IDialogService dialogService, IDocumentHandler docHandler, INavigator navigator)
         :
         base(eventAggregator, dialogService)
      {
         this.Name = DocumentListPage.PageName;
         this.Classification = PageClassification.DocumentList;
         this.ListData = new DocumentsListData(eventAggregator, docHandler, navigator);
      }

      #endregion

      #region Properties

      public const string PageName = "DocumentListPage";
      public const string NoRevPageName = "DocumentListNoRevisionPage";

      public DocumentsListData ListData { get; }

      #endregion

      #region Methods

      public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
      {
         // The "as" cast gives null for any parameter that is not an AttachmentNavParam. Load then
         // turns off document access and the add command, and leaves the list empty.
         var navParam = parameter as AttachmentNavParam;
         await this.ListData.Load(navParam);
         // The title is copied only once here, because the page does not subscribe to the list's
         // property changes.
         this.Title = this.ListData.Title;
         return true;
      }

      #endregion
   }
}
