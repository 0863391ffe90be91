/*
 * Keeps the list of documents attached to one record. Load stores the navigation parameter, asks
 * the document handler whether documents are enabled and whether new ones may be created, then
 * refreshes the items. Each refresh rebuilds the list from the handler and marks an item as
 * downloaded when its local file exists. While the list is active, status events update matching
 * items in place. Selecting an item, or invoking AddNew, opens document details modally with a
 * DocumentNavParam.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.AppData.Attachments.Documents;
using WelriVio.AppData.Model;
using WelriVio.Data.Sync;
using WelriVio.Framework.UI.Lists;
using WelriVio.Framework.UI.Navigation;
using WelriVio.Localization;
using WelriVio.Services.Attachments.Documents;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using Prism.Events;

namespace WelriVio.Framework.UI.Attachments
{
   public sealed class DocumentsListData : ListData<DocumentListItem>, INavigatedTo
   {
      #region Constructors

      public DocumentsListData(IEventAggregator eventAggregator, IDocumentHandler documentHandler,
         INavigator navigator) : base(eventAggregator)
      {
         _documentHandler = documentHandler;
         _navigator = navigator;
         // This is only a starting title; each refresh replaces it with a count.
         Title = Strings.Documents;

         AddNew = Command.FromMethod(OnAddNew);
         // The command stays disabled until Load confirms that the handler allows creation.
         AddNew.IsEnabled = false;
      }

      #endregion

      #region Properties

      public string Title
      {
         get { return _title; }
         private set { SetProperty(ref _title, value); }
      }

      public bool CanAccessDocuments
      {
         get { return _canAccessMedia; }
         private set { SetProperty(ref _canAccessMedia, value); }
      }

      public Command AddNew { get; }

      #endregion

      #region Methods

      protected override void OnIsActiveChanged()
      {
         base.OnIsActiveChanged();

         // The subscription exists only while the list is active. Prism delivers the events on the
         // UI thread, which is where item statuses are changed.
         if (IsActive)
            EventAggregator.GetEvent<DocumentStatusChangedEvent>().Subscribe(OnDocumentStatusChanged, ThreadOption.UIThread);
         else
            EventAggregator.GetEvent<DocumentStatusChangedEvent>().Unsubscribe(OnDocumentStatusChanged);
      }

      public async void OnNavigatedTo(NavigatedToArgs args)
      {
         var navParam = NavigationParameter.FromNavigationParameter<AttachmentNavParam>(args.Parameter);
         await this.Load(navParam);
      }

      public async Task Load(AttachmentNavParam navParam)
      {
         _navParam = navParam;

         // When there is no parameter, the && stops the handler from being queried and the flag
         // becomes false. Both flags are set before UpdateAsync, because the refresh and the
         // commands check them.
         CanAccessDocuments = _navParam != null &&
                              await _documentHandler.IsEnabledFor(_navParam.EntityName);

         AddNew.IsEnabled = _navParam != null &&
                            await _documentHandler.CanCreateNew(_navParam.EntityName, _navParam.KeyRef);

         await UpdateAsync();
      }

      protected override async Task OnUpdateAsync()
      {
         // Clearing and adding are deferred into a single refresh when the using block ends.
         using (Items.DeferRefresh())
         {
            Items.Clear();
            if (_navParam != null && CanAccessDocuments)
            {
               var documentList = await _documentHandler.GetDocumentInfosAsync(_navParam.EntityName, _navParam.KeyRef);
               foreach (var doc in documentList)
               {
                  var newDocItemForList = new DocumentListItem(_documentHandler, doc.DocumentRevision, doc.EdmFile, doc.DocumentClass);
                  // Example: the handler reports NotDownloaded but the local file exists, so the
                  // item is shown as Downloaded. Any other status is kept as the handler reported
                  // it.
                  var isDocDownloaded = (await (await _documentHandler.GetLocalFileForDocumentAsync(newDocItemForList.EdmFile)).ExistsAsync());
                  if (isDocDownloaded && newDocItemForList.Status == AttachmentStatus.NotDownloaded)
                     newDocItemForList.Status = AttachmentStatus.Downloaded;
                  Items.Add(newDocItemForList);
               }
            }

            // Example: three documents give DocumentsCount formatted with 3. With no parameter, or
            // no access, the count is 0.
            Title = string.Format(Strings.DocumentsCount, Items.Count);
         }
      }

      /// <summary>
      /// An item matches when its description or its status label contains the search term,
      /// ignoring case under the current culture. Null fields never match.
      /// </summary>
      protected override bool OnMatchSearchTerm(DocumentListItem item)
      {
         if (item.Description != null &&
             item.Description.IndexOf(SearchTerm, 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
            return true;

         if (item.StatusLabel != null &&
             item.StatusLabel.IndexOf(SearchTerm, 0, StringComparison.CurrentCultureIgnoreCase) >= 0)
            return true;

         return false;
      }

      private void OnAddNew()
      {
         // Repeats the checks from Load, so the command does nothing without a parameter, access
         // and an enabled state. The null row id marks a new document.
         if (_navParam != null && CanAccessDocuments && AddNew.IsEnabled)
         {
            var newParam = new DocumentNavParam(_navParam.EntityName, _navParam.KeyRef, null, _navParam.RevisionEnabled);

            _navigator.NavigateToAsync(FrameworkLocations.DocumentDetails, newParam,
               NavigationMode.PushModal);
         }
      }

      protected override void OnSelectedItemChanged()
      {
         base.OnSelectedItemChanged();

         // CanAccessDocuments is true only after Load got a non-null parameter, so _navParam is
         // set here. The entity, key and row id come from the selected item; the revision flag
         // comes from the current parameter.
         if (SelectedItem != null && CanAccessDocuments)
         {
            var documentReference = SelectedItem.DocumentReference;
            var parameter = new DocumentNavParam(documentReference.LuName, documentReference.KeyRef, documentReference.RowId, _navParam.RevisionEnabled);

            _navigator.NavigateToAsync(FrameworkLocations.DocumentDetails, parameter,
               NavigationMode.PushModal);
         }
      }

      private void OnDocumentStatusChanged(DocumentStatusChangedEventArgs args)
      {
         foreach (var item in Items)
         {
            // Every item whose file row id matches is updated, both in the stored file record and
            // in the displayed status.
            if (item.EdmFile.RowId == args.EdmFileRowId)
            {
               item.EdmFile.AttachmentStatus = args.Status;
               item.Status = args.Status;
            }
         }
      }

      #endregion

      #region Fields

      private readonly IDocumentHandler _documentHandler;
      private readonly INavigator _navigator;
      private string _title;
      private bool _canAccessMedia;
      private AttachmentNavParam _navParam;

      #endregion
   }
}
