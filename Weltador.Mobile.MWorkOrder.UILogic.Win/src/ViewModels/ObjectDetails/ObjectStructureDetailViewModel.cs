/*
 * Backs the object structure detail page as an editing view model around one
 * ObjectStructureDetailFormData that it creates itself. Whenever the form reports a change to
 * HasChanges, that value is copied into the base HasChanges. Arriving on the page loads the object
 * named by the navigation parameter's contract and code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Services;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectStructureDetailViewModel : EditingViewModel, IObjectStructureDetailViewModel
    {
        private readonly IAppNavigationService _appNavigationService;
        private readonly ObjectStructureDetailFormData _formData;

        public ObjectStructureDetailFormData FormData => _formData;

        public ObjectStructureDetailViewModel(IEventAggregator eventAggregator, IDataHandler dataHandler, IUiController uiController, IAppNavigationService appNavigationService, IAppPermissions permissions, IDialogService dialogService) : base(eventAggregator)
        {
            _appNavigationService = appNavigationService;
            _formData = new ObjectStructureDetailFormData(dataHandler, uiController, appNavigationService, permissions, dialogService);
            // Subscribed in the constructor, so the HasChanges mirror already works for edits made
            // before any navigation.
            _formData.PropertyChanged += FormData_PropertyChanged;
        }

        private void FormData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof(HasChanges) yields the string "HasChanges", so this matches the form's
            // notification for its own HasChanges property; every other property change is
            // ignored.
            if (e.PropertyName == nameof(HasChanges))
            {
                base.HasChanges = FormData.HasChanges;
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);

            var navigationParameter = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);
            // When no navigation parameter is produced, nothing is loaded and the form keeps its
            // current contents.
            if (navigationParameter != null)
            {
                await FormData.LoadObjectAsync(navigationParameter.MchContract, navigationParameter.MchCode);
            }
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
