/*
 * Hosts a document detail form as a page. The constructor builds a DocumentFormData from the
 * injected services, and the page mirrors the form's title and unsaved-changes flag through the
 * form's PropertyChanged event. Loading takes the attachment navigation parameter, passes its
 * entity name and key ref to the form, and sets the title after the load.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.Lookups;
using WelriVio.Metadata;
using WelriVio.Services.Parameters;
using IAppParameters = WelriVio.Framework.Parameters.IAppParameters;
using WelriVio.UI.Navigation;
using WelriVio.UI.Services;
using Prism.Events;

namespace WelriVio.Framework.UI.Pages
{
    public class DocumentDetailPage : PageBase
    {
        public const string PageName = "DocumentDetailPage";

        public DocumentFormData FormData { get; }

        public DocumentDetailPage(ILookupService lookupController, IDocumentHandler documentHandler, IDialogService dialogService, IToastService toastService, IMetadata metadata, IFileService fileService, IAppParameters appParams, IEventAggregator eventAggregator, INavigator navigator)
            : base(eventAggregator, dialogService)
        {
            Name = PageName;
            Classification = PageClassification.DocumentDetail;
            FormData = new DocumentFormData(lookupController, documentHandler, dialogService, toastService, metadata, fileService, appParams, eventAggregator, navigator);
            // Subscribed once for the page's lifetime; the form is created here and owned by this
            // page.
            FormData.PropertyChanged += FormData_PropertyChanged;
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentFormData.FormTitleText))
            {
                Title = FormData.FormTitleText;
            }

            if (e.PropertyName == nameof(DocumentFormData.HasChanges))
            {
                HasChanges = FormData.HasChanges;
            }
        }

        public override async Task<bool> LoadPageAsync(NavigationParameter parameter)
        {
            AttachmentNavParam param = parameter as AttachmentNavParam;
            // Only EntityName and KeyRef are forwarded; Page and RevisionEnabled are not used
            // here.
            DocumentNavParam value = new DocumentNavParam(param.EntityName, param.KeyRef);
            await FormData.Load(value);
            Title = FormData.FormTitleText;
            // Returns true once the form load completes; exceptions from Load propagate to the
            // caller.
            return true;
        }
    }
}
