/*
 * Drives the page that creates a new work order, on top of the shared new-work form logic.
 * Navigating in subscribes to NewWorkOrderChangedEvent, which sets HasChanges, and OnNavigatedFrom
 * unsubscribes. The overload taking NavigationEventArgs reads either a new-work parameter or an
 * object parameter, loads the forms to match, and then tells the page to rebind them. Before
 * upload, the pictures held by the picture control replace the picture list that the base upload
 * sends.
 */
using System.Threading.Tasks;
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Forms.NewWork;
using System.Collections.Generic;
using System.Windows.Input;
using WelriVio.UI.Navigation;
using WelriVio.UI;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.Data;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.Framework.Profiles;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Database;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.NewWorkOrder
{
    /// <summary>
    /// View model responisble for creating new work orders
    /// </summary>
    public class NewWorkOrderPageViewModel : NewWorkForms, INavigationAware
    {
        private readonly ILogger _logger;
        private readonly IPictureHandler _pictureHandler;

        public ICommand BackCommand { get; set; }

        public ICommand CreateCommand { get; set; }

        private readonly IEventAggregator _eventAggregator;
        private readonly INewWoPictureFormData _nWOPictureUserControlViewModel;
        public INewWoPictureFormData NWOPictureUserControlViewModel => _nWOPictureUserControlViewModel;

        /// <summary>
        /// CTOR -  View model responisble for creating new work orders
        /// </summary>
        public NewWorkOrderPageViewModel(
            IDataHandler data,
            IEventAggregator eventAggregator,
            IAppNavigationService navigationService,
            IPictureHandler pictureHandler,
            IUpdateHandler updateHandler,
            IUser userInfo,
            ISyncController syncController,
            IAppLookupService lookupService,
            IUiController uiController,
            IRoamingProfile roamingProfile,
            INewWoPictureFormData nWOPictureUserControlViewModel,
            ILocalProfile localProfile,
            IMetaModel metaModel,
            IExecutionInstanceHandler workOrderUpdateHandler,
            IDialogService dialogService,
            ILogger logger,
            IDataHandler dataHandler
        ) : base(data, navigationService, updateHandler, userInfo, syncController, lookupService, uiController, roamingProfile, localProfile, workOrderUpdateHandler, dialogService, logger, pictureHandler, dataHandler)
        {
            _logger = logger;
            _pictureHandler = pictureHandler;
            _eventAggregator = eventAggregator;
            _nWOPictureUserControlViewModel = nWOPictureUserControlViewModel;

            // Back runs directly, while creation is wrapped as an asynchronous command around
            // CreateNewWorkAsync.
            BackCommand = Command.FromMethod(Back);
            CreateCommand = Command.FromAsyncMethod(CreateNewWorkAsync);
        }

        /// <inheritdoc />
        public void OnNavigatedTo(object navigationParameter, Windows.UI.Xaml.Navigation.NavigationMode navigationMode, Dictionary<string, object> viewModelState)
        {
            var navigationParam = NavigationParameter<NewWorkNavParam>.FromNavigationParameter(navigationParameter);
            if (navigationParam != null)
            {
                var workOrderId = navigationParam.WoNo;
            }

            // From here on, each NewWorkOrderChangedEvent publication sets HasChanges on this
            // form.
            _eventAggregator.GetEvent<NewWorkOrderChangedEvent>().Subscribe(OnNewWorkOrderChangedEvent);

        }
        
        /// <inheritdoc />
        public async void OnNavigatedTo
        (
            NavigationEventArgs e,
            IDictionary<string, object> state
        )
        {
            // Paired with the Unsubscribe in OnNavigatedFrom, so the handler is attached only
            // between navigating in and navigating away.
            _eventAggregator.GetEvent<NewWorkOrderChangedEvent>().Subscribe(OnNewWorkOrderChangedEvent);
            NewWorkNavParam navParam = null;
            ObjectNavParam objNavParam = null;
            if (e.Parameter != null)
            {
                // The parameter's text is checked for a leading tag named after each parameter
                // type, to decide which type to read it as.
                string parameterStr = e.Parameter.ToString();
                // We might be sent an objectNavParam instead when new WO form is opened from EO detail view
                if (parameterStr.StartsWith("<" + nameof(NewWorkNavParam)))
                {
                    navParam = NavigationParameter<NewWorkNavParam>.FromNavigationParameter(e.Parameter);
                }
                else if (parameterStr.StartsWith("<" + nameof(ObjectNavParam)))
                {
                    objNavParam = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
                }
            }

            // A null parameter, or one matching neither prefix, falls back to a blank
            // new-work-order parameter.
            if (navParam == null && objNavParam == null)
            {
                navParam = NewWorkNavParam.ForNewWorkOrder();
            }

            // A new-work parameter carries its own task key, step sequence and work type, and
            // those drive what LoadAsync prepares.
            if (navParam != null)
            {
                await LoadAsync(navParam.WorkTaskKey, navParam.TaskStepSeq, navParam.Type);
            }
            else if (objNavParam != null)
            {
                // Coming from an object, no task key, step or type is known, so only the object's
                // MchCode and contract are passed, with the type fixed to work order.
                await LoadAsync(null, null, null, objNavParam.MchCode, objNavParam.MchContract, NewWorkNavParam.NewWorkType.WorkOrder);
            }

            // LoadAsync makes these forms after the page has bound them, and they raise no change
            // of their own, so the page is told to read them again.
            OnPropertyChanged(() => TaskDetailFormData);
            OnPropertyChanged(() => ObjectFormData);
            OnPropertyChanged(() => PlanningFormData);
            OnPropertyChanged(() => ContactFormData);
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            _eventAggregator.GetEvent<NewWorkOrderChangedEvent>().Unsubscribe(OnNewWorkOrderChangedEvent);
        }

        /// <summary>
        /// Any change published for the new work order marks the form as changed. Nothing here
        /// clears the flag again.
        /// </summary>
        protected void OnNewWorkOrderChangedEvent(EventArgs obj)
        {
            HasChanges = true;
        }

        protected override async Task UploadPicturesAsync(IUpdateHandler updateHandler)
        {
            // The picture control's previous pictures become the list to upload, replacing
            // whatever Pictures held before. Only the Picture row of each entry is taken, and the
            // base upload then runs on that list.
            Pictures =
                new ObservableCollection<MobileWorkOrderPictureRow>(
                    NWOPictureUserControlViewModel.PreviousPictures.Select(x => x.Picture));
            await base.UploadPicturesAsync(updateHandler);
        }
    }
}
