/*
 * Backs a detail page for one receipt line by exposing an injected IPoReceiptViewModel for
 * binding, plus a Title. On navigation it runs the base handling first. It then rewrites Title
 * from the OrderNo in the PoReceiptNavParam. Last, it forwards the same event arguments and state
 * dictionary to the inner view model.
 */
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Database;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Prism.Events;
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.Data;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.PoReceipts
{
    public class PoReceiptDetailPageViewModel : EditingViewModel
    {
        /// <summary>
        /// Default title, kept when the page is reached without a navigation parameter.
        /// </summary>
        private string _title = Resources.PoReceipts;

        private Interfaces.IPoReceiptViewModel _poReceiptViewModel;
        /// <summary>
        /// The constructor assigns the field directly, so the first instance raises no change
        /// notification; later assignments do.
        /// </summary>
        public Interfaces.IPoReceiptViewModel PoReceiptViewModel
        {
            get { return _poReceiptViewModel; }
            set
            {
                if (_poReceiptViewModel != value)
                {
                    _poReceiptViewModel = value;
                    OnPropertyChanged(() => PoReceiptViewModel);
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(() => Title);
                }
            }
        }

        private readonly IAppNavigationService _navigationService;
        public PoReceiptDetailPageViewModel(
            IAppNavigationService navigationService,
            IEventAggregator eventAggregator,
            IPoReceiptViewModel poReceiptViewModel) : base(eventAggregator)
        {
            _navigationService = navigationService;
            _poReceiptViewModel = poReceiptViewModel;
            // Places this page in the "WorkTask" editing group of the EditingViewModel base.
            EditingGroup = "WorkTask";
        }

        public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            var parameters = NavigationParameter<PoReceiptNavParam>.FromNavigationParameter(e.Parameter);
            // Only a navigation that carries a parameter replaces the default title; for example,
            // OrderNo "4711" is inserted into the PoReceiptTitle format string.
            if (e.Parameter != null)
            {
                Title = String.Format(Resources.PoReceiptTitle, parameters.OrderNo);
            }
            // Forwarded last, after the title is set, with the same arguments and state this page
            // received.
            _poReceiptViewModel.OnNavigatedTo(e, state);
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }
    }
}
