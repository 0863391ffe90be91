/*
 * Drives the object spares page: a list of spares for one object, a form for the chosen spare, and
 * a second list and form for that spare's detached parts. Arriving on the page loads the spare
 * list from the object's contract and code, then selects its first entry. Choosing a spare loads
 * its form and its detached parts, and choosing a detached part loads the detached-part form. The
 * detached-part selection handler is attached on arrival and removed on leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Core.Forms.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Lists;
using ObjectSparesListData = Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails.ObjectSparesListData;
using Weltador.Mobile.MWorkOrder.Core.Lists.ObjectDetails;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.TaskActions;
using WelriVio.Framework.UI;
using WelriVio.UI;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectSparesViewModel :
        FormWithListViewModel<ObjectSpareFormData, ObjectSparesListData, ObjectSparesSummary>,
        IObjectSparesViewModel
    {
        private readonly IDataHandler _dataHandler;
        private readonly IDetailController _detailController;
        private readonly DetachedPartFormData _detachedPartFormData;
        private DetachedPartListData _detachedPartListData;
        /// <summary>
        /// Backs the visibility of the detached-part form; it is collapsed when there is no spare
        /// or when the spare has no detached parts.
        /// </summary>
        private Visibility _detachedPartFormVisibility;

        public DetachedPartFormData DetachedPartFormData => _detachedPartFormData;

        public DetachedPartListData DetachedPartListData => _detachedPartListData;

        public Visibility DetachedPartFormVisibility
        {
            get => _detachedPartFormVisibility;
            set
            {
                // Raises change notification only when the value differs, so setting the same
                // value does nothing.
                if (_detachedPartFormVisibility != value)
                {
                    SetProperty(ref _detachedPartFormVisibility, value);
                    OnPropertyChanged(() => DetachedPartFormVisibility);
                }
            }
        }

        public ObjectSparesViewModel(IDataHandler dataHandler, IUiController uiController, ObjectSpareFormData formData, ObjectSparesListData listData, IWorkTaskContext workTaskContext, IEventAggregator eventAggregator, IDetailController detailController) : base(formData, listData, workTaskContext, eventAggregator)
        {
            _dataHandler = dataHandler;
            _detailController = detailController;
            // Hands the spare form to the spare list through RelatedFormData before any loading
            // happens.
            ListData.RelatedFormData = FormData;
            // Unlike FormData and ListData, which are passed in, the detached-part list and form
            // are built here from the injected services.
            _detachedPartListData = new DetachedPartListData(dataHandler, uiController, eventAggregator);
            _detachedPartFormData = new DetachedPartFormData(dataHandler, uiController);
        }
        
        private void DetachedPartListData_SelectedItemChanged(object sender, EventArgs e)
        {
            // SelectedItem can be null when the selection is cleared, and then null is what gets
            // passed to Load.
            DetachedPartFormData.Load(DetachedPartListData?.SelectedItem);
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            // Attached on each arrival and removed in OnNavigatedFrom; without that removal, every
            // later visit would add one more handler, and the form would load once more for each
            // earlier visit.
            DetachedPartListData.SelectedItemChanged += DetachedPartListData_SelectedItemChanged;

            var navigationParameter = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e?.Parameter);
            if (navigationParameter != null)
            {
                await ListData.LoadAsync(navigationParameter.MchContract, navigationParameter.MchCode);
                // FirstOrDefault yields null for an empty list, and the null-conditionals yield
                // null if Items is null; in either case the check below collapses the
                // detached-part form.
                ListData.SelectedItem = ListData?.Items?.FirstOrDefault();

                if (ListData.SelectedItem == null)
                {
                    DetachedPartFormVisibility = Visibility.Collapsed;
                }
            }
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
            DetachedPartListData.SelectedItemChanged -= DetachedPartListData_SelectedItemChanged;
        }

        protected override async void ListData_OnItemSelected(ObjectSparesSummary item)
        {
            base.ListData_OnItemSelected(item);

            // A null item, such as a cleared selection, loads nothing and leaves the forms and
            // visibility as they were.
            if (item != null)
            {
                await LoadDetachedParts();
            }
        }

        private async Task LoadDetachedParts()
        {
            var selectedObjectSpare = ListData.SelectedItem;
            // Takes the spare from ListData.SelectedItem rather than from the handler's item. The
            // form and the list load one after the other: the form uses Contract then SpareId,
            // while the list takes SpareId then SpareContract.
            await FormData.LoadData(selectedObjectSpare.ObjectSpare.Contract, selectedObjectSpare.ObjectSpare.SpareId);
            await DetachedPartListData.LoadData(selectedObjectSpare.ObjectSpare.SpareId, selectedObjectSpare.ObjectSpare.SpareContract);

            // Collapses the form when the spare has no detached parts, and shows it again once
            // parts are found.
            if (DetachedPartListData.Items.Count == 0)
            {
                DetachedPartFormVisibility = Visibility.Collapsed;
            }
            else
            {
                DetachedPartFormVisibility = Visibility.Visible;
            }
        }
    }
}
