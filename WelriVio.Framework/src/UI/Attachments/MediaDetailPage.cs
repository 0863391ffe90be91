/*
 * Shows a media form as a page. The constructor builds a MediaFormData from the injected services
 * and listens to its property changes. LoadPageAsync turns the incoming AttachmentNavParam into a
 * MediaNavParam with the same entity and key, loads the form, and sets the page title. After that,
 * the page's title and HasChanges follow the form through FormData_PropertyChanged.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Media;
using WelriVio.Metadata;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
   public class MediaDetailPage : Pages.PageBase
   {
      #region Constructors

      public MediaDetailPage(IEventAggregator eventAggregator, IDialogService dialogService, IMetadata metadata,
         IFileService fileService, IAppParameters appParameters, IMediaHandler mediaHandler, IToastService toastService,
         INavigator navigator) :
         base(eventAggregator, dialogService)
      {
         this.Name = MediaDetailPage.PageName;
         this.Classification = PageClassification.MediaDetail;
         this.FormData = new MediaFormData(metadata, fileService, appParameters, mediaHandler, toastService,
            navigator, eventAggregator);
         FormData.PropertyChanged += FormData_PropertyChanged;
      }

      #endregion

      #region Properties

      public const string PageName = "MediaDetailPage";

      public MediaFormData FormData { get; }

      #endregion

      #region Methods

      public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
      {
         // The parameter must be a non-null AttachmentNavParam. Otherwise the cast gives null and
         // reading EntityName on the next line throws.
         var inNavParam = parameter as AttachmentNavParam;
         var navParam = new MediaNavParam(inNavParam.EntityName, inNavParam.KeyRef);

         await this.FormData.Load(navParam);
         this.Title = this.FormData.FormTitleText;
         return true;
      }

      /// <summary>
      /// Only FormTitleText and HasChanges are mirrored onto the page; changes to any other
      /// property name are ignored. Each event names one property, so the method returns after
      /// handling the title.
      /// </summary>
      private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == nameof(this.FormData.FormTitleText))
         {
            this.Title = this.FormData.FormTitleText;
            return;
         }

         if (e.PropertyName == nameof(this.FormData.HasChanges))
         {
            this.HasChanges = this.FormData.HasChanges;
         }
      }

      #endregion
   }
}
