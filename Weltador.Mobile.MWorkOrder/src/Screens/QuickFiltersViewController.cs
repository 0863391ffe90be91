/*
 * Shows the available quick filters as a menu list, each with its count. OnCreate injects the
 * navigation, data and filter services through the Initialise injection method, and
 * OnCreateTabView builds the list from the filter's available quick filters. Selecting an item
 * turns its id back into a WorkOrderFilter and opens the execution instance list with that filter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Unity;
using FloatingActionButton = Android.Support.Design.Widget.FloatingActionButton;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Screens
{
    public class QuickFiltersViewController : UmaTabView
    {
        INavigationService _navigationService;
        IDataHandler _dataHandler;
        IExecutionInstanceFilter _eiFilter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialise(INavigationService navigationService, IDataHandler dataHandler, IExecutionInstanceFilter eiFilter)
        {
            _navigationService = navigationService;
            _dataHandler = dataHandler;
            _eiFilter = eiFilter;
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var menuView = new MenuListView(Context);
            AddItems(menuView);
            return menuView;
        }

        private void AddItems(MenuListView menu)
        {
            foreach (var item in _eiFilter.GetAvailableQuickFilters())
            {
                // A null title becomes an empty string, and the filter enum is stored as the item
                // id so the selection handler can recover it.
                var menuItem = new WelriVio.UI.Controls.MenuItem(item.Title ?? "", (int)item.Filter)
                {
                    SubText = string.Format("{0:#}", item.Count),
                };
                menu.Items.Add(menuItem);

                // Only filters with matches get a selection handler, so empty ones do nothing when
                // tapped.
                if (item.Count > 0)
                {
                    menuItem.OnSelected += MenuItem_OnSelected;
                }
            }
        }

        private void MenuItem_OnSelected(WelriVio.UI.Controls.MenuItem menuItem, IMenuItem platformMenuItem)
        {
            // The id was set from the filter enum in AddItems, so this cast gives back the same
            // filter.
            var navParam = ExecutionInstancesNavParam.FromFilter((WorkOrderFilter)menuItem.Id);
            _navigationService.NavigateTo<ExecutionInstanceList, ExecutionInstancesNavParam>(navParam);
        }
    }
}
