/*
 * Builds the action tab for one object, where each menu entry opens a related screen. OnCreate
 * runs dependency injection, which calls Initialize and sets the navigation service and object
 * handler. That has to happen before OnCreateTabView, because AddActionItems uses the object
 * handler. The object's contract and code come from the ObjectNavParam in the tab's Arguments. The
 * handler decides which actions are offered, and each recognised action becomes a menu item that
 * navigates to its own screen.
 */
using System;
using System.Collections.ObjectModel;
using Android.OS;
using Android.Views;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using Weltador.Mobile.MWorkOrder.Screens.NewWork;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    public class ObjectActionsMenu : UmaTabView
    {
        private INavigationService _navigationService;
        private IObjectHandler _objectHandler;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // BuildUp calls the [InjectionMethod] Initialize, so both fields are filled before the
            // tab view is created.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(INavigationService navigationService, IObjectHandler objectHandler)
        {
            _navigationService = navigationService;
            _objectHandler = objectHandler;
        }

        public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var menu = new MenuListView(Context);
            // AddActionItems is async void, so the menu is returned empty and only gets its items
            // once the handler's lookup finishes; the caller cannot await it or observe its
            // exceptions.
            AddActionItems(menu);
            return menu;
        }

        public async void AddActionItems(MenuListView menu)
        {
            var navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Arguments);
            // The menu items follow the order of the actions returned here, because the loop adds
            // them one by one.
            var actions = await _objectHandler.GetObjectActionsAsync(navParam.MchContract, navParam.MchCode);

            var items = new ObservableCollection<MenuItem>();

            foreach (var action in actions)
            {
                var itemText = string.Empty;
                // No case assigns an icon, so every item is created with a null Icon.
                var itemIcon = null as Android.Graphics.Drawables.Drawable;
                // Each handler captures navParam, so the destination screen gets the same contract
                // and code that this tab was opened with.
                Action<MenuItem, IMenuItem> onSelected = null;

                switch (action)
                {
                    case ObjectActionType.Spares:
                        itemText = Localisation.Properties.Resources.Spares;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<ObjectSparesList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.TypeDesignation:
                        itemText = Localisation.Properties.Resources.TypeDesignation;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<TypeDesignationList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.TechnicalData:
                        itemText = Localisation.Properties.Resources.TechnicalData;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<TechnicalDataList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.Measurements:
                        itemText = Localisation.Properties.Resources.Measurements;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<Measurements.ObjectMeasurementList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.Structure:
                        itemText = Localisation.Properties.Resources.Structure;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<ObjectStructureList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.EForms:
                        itemText = Localisation.Properties.Resources.EForms;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<EformsList, ObjectNavParam>(navParam);
                            };
                        break;

                    case ObjectActionType.NewWorkOrder:
                        itemText = Localisation.Properties.Resources.NewWorkOrder;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                _navigationService.NavigateTo<NewWorkPager, ObjectNavParam>(navParam);
                            };
                        break;
                    case ObjectActionType.HistoricalSummary:
                        itemText = Localisation.Properties.Resources.HistoricalWorkOrdersTitle;
                        onSelected =
                            (menuItem, platformMenuItem) =>
                            {
                                // Unlike the other cases, this one does not pass the
                                // ObjectNavParam on; it builds a
                                // HistoricalExecutionInstancesNavParam from the object's contract
                                // and code.
                                _navigationService.NavigateTo<HistoricalTasks.HistoricalTaskList, HistoricalExecutionInstancesNavParam>(HistoricalExecutionInstancesNavParam.Create(navParam.MchContract, navParam.MchCode));
                            };
                        break;

                    default:
                        // Any unrecognised action type skips the Add below, so no item with empty
                        // text and no handler is created.
                        continue;
                }

                items.Add(new MenuItem(itemText) { Icon = itemIcon, OnSelected = onSelected });
            }

            // The whole collection is assigned once, after the loop, rather than items being added
            // to a collection the menu already shows.
            menu.Items = items;
        }
    }
}
