/*
 * Drives a quick links panel with two ways into the execution instance list: a fixed find-by list
 * and a set of counted quick filters. Choosing a find-by entry opens a lookup for that kind and,
 * unless the lookup is cancelled, navigates with the chosen item. SetQuickFilters, called by
 * LoadData, fills QuickFilters and keeps the filter snapshot that GoToQuickFilter checks, so it
 * must run before any quick filter is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Windows.UI.Xaml;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main
{
    public class QuickLinksViewModel : ViewModelBase, IQuickLinksViewModel
    {
        private readonly IAppNavigationService _navigationService;
        private readonly IAppLookupService    _lookupController;
        private readonly IExecutionInstanceFilter _eiFilter;

        /// <summary>
        /// Holds the snapshot from the last SetQuickFilters call and is null until then. Selection
        /// checks counts against this snapshot, not against the labels.
        /// </summary>
        private IEnumerable<FilterHolder>     _availableFilters;

        public Command WorkOrderFindBySelectionChangedCommand { get; private set; }
        public Command QuickFilterSelectedCommand { get; private set; }

        public QuickLinksViewModel(IAppNavigationService navigationService, IAppLookupService lookupController, IExecutionInstanceFilter eiFilter)
        {
            // The list has two fixed entries, Object and ParentObject, with localised labels, and
            // it never changes after construction.
            WorkOrderFindByList = new List<WorkOrderFindBy>
                {
                    new WorkOrderFindBy(FindBy.Object, Resources.Object), 
                    new WorkOrderFindBy(FindBy.ParentObject, Resources.ParentObject)
                };

            QuickFilters        = new ViewableCollection<SelectableItem<WorkOrderFilter>>();
            _navigationService  = navigationService;
            _lookupController   = lookupController;
            _eiFilter           = eiFilter;

            WorkOrderFindBySelectionChangedCommand = Command.FromMethod<WorkOrderFindBy>(GoToWorkOrderFindByLookup);
            QuickFilterSelectedCommand             = Command.FromMethod<SelectableItem<WorkOrderFilter>>(GoToQuickFilter);
        }

        public void LoadData()
        {
            SetQuickFilters();
        }

        /// <summary>
        /// Find by lookup selection.
        /// </summary>
        private void GoToWorkOrderFindByLookup(WorkOrderFindBy workOrderFindBy)
        {
            ShowFindBy(workOrderFindBy.FindBy);
        }

        /// <summary>
        /// Perform search and navigate.
        /// </summary>
        private async void ShowFindBy(FindBy findBy)
        {
            // Get the lookup screen selection for the given find by
            var lookupResult = await _lookupController.LookupFindBy(findBy);

            // A null result or a cancelled lookup leaves the user on the current screen.
            if (lookupResult == null || lookupResult.Canceled)
                return;

            _navigationService.NavigateToExecutionInstances(ExecutionInstancesNavParam.FromFindBy(lookupResult.Item));
        }

        /// <summary>
        /// Get all available filters and update properties.
        /// </summary>
        public void SetQuickFilters()
        {
            // Fetched again on every call and replaces the previous snapshot, so the labels and
            // the navigation check use the same counts.
            _availableFilters = _eiFilter.GetAvailableQuickFilters();
            
            // The clear and the adds run inside a DeferRefresh scope, which ends when the using
            // block disposes it.
            using (QuickFilters.DeferRefresh())
            {
                QuickFilters.Clear();
                // The "#" format writes nothing for zero. A filter with Count 5 gets its localised
                // name plus " 5", while one with Count 0 gets only the name and a trailing space.
                foreach (var item in _availableFilters)
                    QuickFilters.Add(new SelectableItem<WorkOrderFilter>($"{item.Filter.ToLocalisedString()} {item.Count:#}", item.Filter));
            }
        }

        private void GoToQuickFilter(SelectableItem<WorkOrderFilter> item)
        {
            // A filter that is missing from the snapshot or has a count of zero is still listed
            // but does nothing when selected.
            if (_availableFilters.Any(i => i.Filter == item.Value && i.Count > 0))
                _navigationService.NavigateToExecutionInstances(ExecutionInstancesNavParam.FromFilter(item.Value));
        }
        
        /// <summary>
        /// Used for list of find by objects. Label and FindByObject.
        /// </summary>
        public class WorkOrderFindBy
        {
            public FindBy   FindBy { get; private set; }
            public string   PropertyLabel { get; private set; }

            public WorkOrderFindBy(FindBy findBy, string label)
            {
                FindBy  = findBy;
                PropertyLabel = label;
            }
        }

        public Visibility ControlVisibility => Visibility.Visible;

        /// <summary>
        /// Created once in the constructor and only refilled in place by SetQuickFilters, so
        /// bindings keep the same instance.
        /// </summary>
        public ViewableCollection<SelectableItem<WorkOrderFilter>> QuickFilters { get; }
        public IEnumerable<WorkOrderFindBy> WorkOrderFindByList { get; }
    }
}
