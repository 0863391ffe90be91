/*
 * A view model for an object's structure, with the object's parents and its children in one list.
 * On navigation it stores the incoming ObjectNavParam and calls UpdateList. UpdateList loads the
 * object's parents and children from the data handler, rebuilds Objects, sets StopLevel and
 * selects the entry that matches the stored parameter. When the user picks another entry, an event
 * is published, the parameter is switched to that object and the list is rebuilt around it. The
 * _updatingList flag stops selections made during a rebuild from starting another rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Observables;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Summaries;
using Prism.Events;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
    public class ObjectListViewModel : EditingViewModel, IObjectListViewModel
    {
        public SummaryDef Detail
        {
            get { return _detail; }
            private set
            {
                if (ReferenceEquals(_detail, value))
                    return;

                _detail = value;

                OnPropertyChanged(() => Detail);
            }
        }
        public IList<ObjectSummary> Objects
        {
            get { return _objects; }
            set
            {
                if (ReferenceEquals(_objects, value))
                    return;

                _objects = value;

                OnPropertyChanged(() => Objects);
            }
        }
        public ObjectSummary SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (ReferenceEquals(_selectedObject, value))
                    return;

                _selectedObject = value;

                OnPropertyChanged(() => SelectedObject);
                // Every real change of selection goes on to the publish-and-reload logic, which
                // runs after subscribers have seen the new value.
                OnObjectSelectionChanged(SelectedObject);
            }
        }
        public int StopLevel
        {
            get { return _stopLevel; }
            set
            {
                if (Equals(_stopLevel, value))
                    return;

                _stopLevel = value;

                OnPropertyChanged(() => StopLevel);
            }
        }
        public ICommand OpenDetailDesignerCommand { get; private set; }
        public bool IsDesignerAllowed
        {
            get { return _isDesignerAllowed; }
            set
            {
                if (Equals(_isDesignerAllowed, value))
                    return;

                _isDesignerAllowed = value;

                OnPropertyChanged(() => IsDesignerAllowed);
            }
        }

        public ObjectListViewModel(IDataHandler dataHandler, IEventAggregator eventAggregator, IDetailController detailController, IAppPermissions permissions) 
            : base(eventAggregator)
        {
            EditingGroup = "WorkTask";

            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;
            _detailController = detailController;

            // Permission is read once at construction and is not re-checked later.
            IsDesignerAllowed = permissions.CanUseDesigner();
            OpenDetailDesignerCommand = Command.FromMethod(OpenDetailDesigner);

            // The detail definition is fetched once, for the ObjectSummary type.
            Detail = _detailController.GetDetail(typeof(ObjectSummary));            
        }

        private void OpenDetailDesigner()
        {
            _detailController.OpenDetailDesigner(typeof(ObjectSummary), null, Objects);
        }

        private async void OnObjectSelectionChanged(ObjectSummary selectedObject)
        {
            // Selections that UpdateList makes while the flag is set are ignored here, so they
            // cause no event and no nested reload.
            if (selectedObject != null && _updatingList == false)
            {
                _eventAggregator.GetEvent<ObjectDetailSelectionChangedEvent>().Publish(new ObjectDetailChangedEventArgs(selectedObject.Object.Contract, selectedObject.Object.MchCode));
                // Moves the view to the chosen object and keeps the current structure type. This
                // reads _view, so OnNavigatedTo must already have set it.
                _view = ObjectNavParam.FromObject(selectedObject.Object.Contract, selectedObject.Object.MchCode, _view.StructureType);

                await UpdateList();
            }
        }

        public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedTo(e, state);
            var parameter = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);

            // The parameter is kept so that later selection changes can reuse its StructureType.
            _view = parameter;

            await UpdateList();
        }

        public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            base.OnNavigatedFrom(e, state);
        }

        private async Task UpdateList()
        {
            if (_view != null)
            {
                // The flag is set before the first await, so a selection raised during the load is
                // already guarded.
                _updatingList = true;

                // The list is replaced before the load is awaited, so bindings show an empty list
                // until the data arrives.
                Objects = new ObservableCollection<ObjectSummary>();
                // A missing structure type falls back to Internal.
                var parents = await _dataHandler.GetStructureTypeObjectParentsAsync(_view.MchContract, _view.MchCode, _view.StructureType ?? StructureType.Internal);

                if (parents != null)
                {

                    if (parents.Parents != null)
                    {
                        // Parents go first, in the order the data handler returns them.
                        foreach (var parent in parents.Parents)
                            Objects.Add(new ObjectSummary(parent));
                    }

                    if (parents.Children != null)
                    {
                        // Children follow the parents, sorted by MchCode. For example, children B,
                        // A, C are added as A, B, C.
                        foreach (
                            var child in
                                parents.Children.OrderBy(x => x.MchCode))
                            Objects.Add(new ObjectSummary(child));
                    }

                    StopLevel = parents.StopLevel;
                }

                // The entry selected is the one whose MchCode and Contract both match the view.
                // For a view of C1/B, the entry C1/B is chosen. If several entries match, the last
                // one wins. If none matches, the selection stays null.
                if (SelectedObject == null)
                {
                    foreach (var obj in Objects.Where(obj => obj.Object.MchCode == _view.MchCode && obj.Object.Contract == _view.MchContract))
                        SelectedObject = obj;
                }
                else if (SelectedObject.Object.MchCode != _view.MchCode || SelectedObject.Object.Contract != _view.MchContract)
                {
                    // A selection is replaced only when it points at a different object. After a
                    // user pick, _view equals the picked object, so the current selection is kept.
                    foreach (var obj in Objects.Where(obj => obj.Object.MchCode == _view.MchCode && obj.Object.Contract == _view.MchContract))
                        SelectedObject = obj;
                }

                // The flag is cleared only on this path. If _view is null, nothing is loaded and
                // the flag is left untouched.
                _updatingList = false;
            }
        }

        private SummaryDef _detail;
        private IList<ObjectSummary> _objects;
        private ObjectSummary _selectedObject;
        private int _stopLevel;
        private bool _isDesignerAllowed;

        private readonly IDataHandler _dataHandler;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDetailController _detailController;
        /// <summary>
        /// Holds the contract, code and structure type of the object the list is currently built
        /// around.
        /// </summary>
        private ObjectNavParam _view;
        private bool _updatingList;
    }
}
