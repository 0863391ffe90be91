/*
 * Provides the shared base for editable pages: a title, breadcrumb label, related pages and
 * classification that notify bindings when they change, plus loading through LoadPageAsync. While
 * the page is active it listens for stored-data change events and forwards their change set to an
 * overridable hook, and it stops listening when deactivated. UpdatingState disables the group
 * during updates and re-enables it afterwards. Helper methods turn exceptions and failed execute
 * results into dialogs.
 */
using WelriVio.AppData;
using WelriVio.AppData.Execution;
using WelriVio.Data;
using WelriVio.Framework.UI.RelatedPages;
using WelriVio.Localization;
using WelriVio.Metadata;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Pages
{
   public abstract class PageBase : EditingViewModel
   {
      private string _title;
      private string _breadcrumbLabel;
      private IEventAggregator _eventAggregator;
      private PageClassification? _classification;

      public IDialogService DialogService { get; }
      public bool IsSubPage { get; set; }
      public string ProjectionName { get; protected set; }
      public string Name { get; protected set; }
      public string Title
      {
         get => _title;
         set
         {
            if (_title != value)
            {
               _title = value;
               OnPropertyChanged(nameof(Title));
            }
         }
      }
      public string BreadcrumbLabel
      {
         get => _breadcrumbLabel;
         protected set => SetProperty(ref _breadcrumbLabel, value);
      }
      public RelatedPagesList RelatedPages { get; protected set; }
      public PageClassification? Classification
      {
         get => _classification;
         protected set => SetProperty(ref _classification, value);
      }
      public UpdatingState UpdatingState { get; } = new UpdatingState();

      public PageBase(IEventAggregator eventAggregator, IDialogService dialogService) :
         base(eventAggregator, dialogService)
      {
         // Only dialogService is checked here. eventAggregator may be null, and the updating
         // handler below does nothing in that case.
         if (null == dialogService)
         {
            throw new ArgumentNullException(nameof(dialogService));
         }
         _eventAggregator = eventAggregator;
         DialogService = dialogService;
         UpdatingState.IsAnythingUpdatingChanged += UpdatingState_IsAnythingUpdatingChanged;
      }

      private void UpdatingState_IsAnythingUpdatingChanged(object sender, EventArgs e)
      {
         if (_eventAggregator != null)
         {
            if (UpdatingState.IsUpdating)
            {
               DisableGroup();
            }
            else
            {
               // After an update finishes, the group is re-enabled only when there are no pending
               // changes, so a page with unsaved edits is left disabled by this handler.
               if (!HasChanges)
               {
                  EnableGroup();
               }
            }
         }
      }

      protected override void OnIsActiveChanged()
      {
         base.OnIsActiveChanged();

         if (IsActive)
         {
            // UIThread delivery lets overrides of OnStoredDataChangedAsync update bound properties
            // directly. Unsubscribing on deactivation keeps inactive pages from reacting to data
            // changes.
            _eventAggregator.GetEvent<DataChangedEvent>().Subscribe(OnStoredDataChanged, ThreadOption.UIThread);
         }
         else
         {
            _eventAggregator.GetEvent<DataChangedEvent>().Unsubscribe(OnStoredDataChanged);
         }
      }

      private void OnStoredDataChanged(DataChangedEventArgs args)
      {
         OnStoredDataChangedAsync(args.ChangeSet);
      }

      /// <summary>
      /// The default does nothing. Overrides receive only the change set, not the full event
      /// arguments.
      /// </summary>
      protected virtual void OnStoredDataChangedAsync(DataChangeSet changeSet)
      {
         /* nothing to do */
      }

      public abstract Task<bool> LoadPageAsync(NavigationParameter parameter);

      protected async Task HandleException(Exception ex)
      {
         Logger.HandleException(ExceptionType.Administrator, ex);

         await DialogService.ShowException(ex, true, Title, null);
      }

      protected async Task<bool> CheckExecuteResult(ExecuteResult result, bool notifyOffline = true)
      {
         // Returns true only for a successful result. A failure shows at most one dialog: the
         // online-required alert when offline and notifyOffline is true, otherwise the exception
         // when it has a message. A failure with no exception message returns false without any
         // dialog.
         if (result.Failed)
         {
            if (result.IsOffline)
            {
               if (notifyOffline)
               {
                  await DialogService.Alert(string.Empty, Strings.YouMustBeOnline);
               }
               // else: show nothing
            }
            else if (result.Exception?.Message != null)
            {
               await DialogService.ShowException(result.Exception, true, Title, null);
            }
            return false;
         }
         return true;
      }
   }
}
