/*
 * Builds the app's side navigation menu and fills in its header. Construction runs dependency
 * injection, which stores the app, navigation, permission, data, user and parameter services in
 * fields. PrepareMenu then uses them to append entries to the list handed in by NavigationMenu, in
 * one fixed sequence: work items first, then the SecondaryGroupId support items. Each entry gets
 * an icon, a selection action and, for counted features, a count read from the data handler.
 * PrepareHeaderData writes the app name, installed version and tinted logo into the views of the
 * HeaderLayout layout.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Graphics.Drawable;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Screens;
using Weltador.Mobile.MWorkOrder.Screens.Measurements;
using Weltador.Mobile.MWorkOrder.Screens.ObjectInfo;
using Weltador.Mobile.MWorkOrder.Screens.PoolTasks;
using Weltador.Mobile.MWorkOrder.Screens.Stock;
using System;
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Screens.StockMove;
using WelriVio.Framework;
using WelriVio.Framework.Parameters;
using WelriVio.Framework.UI.Activities;
using WelriVio.Framework.UI.Controls;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Screens.EiDetails;
using Resource = Weltador.Mobile.MWorkOrder.Resource;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Controls
{
   /// <summary>
   /// Side menu. Items are added in the order they appear, and the support items share
   /// SecondaryGroupId.
   /// </summary>
   class MWOMenu : NavigationMenu
   {
      /// <summary>
      /// Group id set on Sync monitor, About, Settings, Logout, Database Viewer and Bug Report. The
      /// work items above them never set GroupId, so this value is what separates the two sets.
      /// </summary>
      private const int SecondaryGroupId = 131072;

      /// <summary>
      /// PrepareHeaderData looks up header_app_name, header_app_version and header_icon in this
      /// layout. If any of these ids is missing, FindViewById returns null and setting the view's
      /// content throws.
      /// </summary>
      public override int HeaderLayout { get; set; } = Resource.Layout.menu_header;

      /// <summary>
      /// Every service field is assigned only in Initialize. PrepareMenu dereferences _permissions,
      /// _dataHandler, _userInfo and _appParameters without null checks, so injection must have run
      /// first.
      /// </summary>
      private IMWOApplication _app;
      private INavigationService _navigationService;
      private IAppNavigationService _appNavigationService;
      private IAppPermissions _permissions;
      private IDataHandler _dataHandler;
      private IUser _userInfo;

      /// <summary>
      /// Holds the same list object that PrepareMenu receives, so the count callbacks running on
      /// pool threads append to the caller's list.
      /// </summary>
      private List<WelriVio.UI.Controls.MenuItem> _menuItems;

      /// <summary>
      /// Read only for the Database Viewer and Bug Report flags at the end of PrepareMenu.
      /// </summary>
      IAppParameters _appParameters;
      /// <summary>
      /// BuildUp runs the Unity injection method Initialize. That fills the services before
      /// PrepareMenu uses them.
      /// </summary>
      public MWOMenu()
      {
         Resolver.BuildUp(this);
      }

      protected override void PrepareMenu(List<WelriVio.UI.Controls.MenuItem> menuItems)
      {
         // Kept in a field so the callbacks passed to Task.Run and ContinueWith reach the list
         // without capturing the parameter.
         _menuItems = menuItems;

         //Home
         if (_permissions.CanUseAppFeature(AppFeatureType.CreateNW) || _permissions.CanUseAppFeature(AppFeatureType.SurveyEntryPoint))
         {
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.Home)
                               {
                                  OnSelected = (item, menuItem) => _navigationService.NavigateToRoot<TabbedHomeScreen>(),
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_home)
                               });
         }

         //MyWork
         if (_permissions.CanUseAppFeature(AppFeatureType.EI))
         {
            // The count lookup runs on a pool thread and the caller blocks until it finishes. This
            // means the item is added before the later items, which keeps the menu order fixed.
            // Awaiting on a pool thread also avoids resuming on the blocked calling context. The
            // same pattern is used for every counted item below.
            System.Threading.Tasks.Task.Run(async () =>
            {
               // GetAppFeatureCounts is asked for one feature, and the continuation reads back
               // that same key from the result. If the lookup faults, task.Result throws inside
               // the continuation. Wait() then rethrows it as an AggregateException, and
               // PrepareMenu stops before adding the remaining items.
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.EI).ContinueWith(task =>
               {
                  // A count of 0 still shows the item with "0". The item is left out only when no
                  // count comes back or the count is negative.
                  if (task.Result.TryGetValue(AppFeatureType.EI, out int count) && count >= 0)
                  {
                     // SubText is the count as text. For example, an EI count of 3 gives "3"
                     // beside My Work.
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.MyWork)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<ExecutionInstanceList>(),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_timer),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //PoolWork
         if (_permissions.CanUseAppFeature(AppFeatureType.EI))
         {
            System.Threading.Tasks.Task.Run(async () =>
            {
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.PoolTask).ContinueWith(task =>
               {
                  if (task.Result.TryGetValue(AppFeatureType.PoolTask, out int count) && count >= 0)
                  {
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.PoolWork)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<PoolTasksList>(),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_pool_task),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //NewWork
         if (_permissions.CanUseAppFeature(AppFeatureType.NewWorkOrder))
         {
            // New Work has no count and goes through the app navigation service with the
            // new-work-order parameter rather than the generic navigator.
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.NewWorkOrder)
                               {
                                  OnSelected = (item, menuItem) => _appNavigationService.NavigateToNewWork(NewWorkNavParam.ForNewWorkOrder()),
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_new_wo)
                               });
         }

         //Objects
         if (_permissions.CanUseAppFeature(AppFeatureType.ObjectConnection))
         {
            System.Threading.Tasks.Task.Run(async () =>
            {
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.ObjectConnection).ContinueWith(task =>
               {
                  // Unlike the other counted items, Objects needs a count above 0, so it is hidden
                  // when there are no objects.
                  if (task.Result.TryGetValue(AppFeatureType.ObjectConnection, out int count) && count > 0)
                  {
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.Objects)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<ObjectInfoList>(),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_objects),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //Move Stock 
         if (_permissions.CanUseAppFeature(AppFeatureType.MaterialOrder))
         {
            // The icon depends on the user type: Warehouse users get ryo_pack_move, and every
            // other type gets ryo_move_stock. The Stock entry below repeats the same choice.
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.MoveStock)
                               {
                                  OnSelected = (item, menuItem) => _navigationService.NavigateTo<StockMoveMenu>(),
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, _userInfo.MobileUserType == UserType.Warehouse ? Resource.Drawable.ryo_pack_move : Resource.Drawable.ryo_move_stock)
                               });
         }

         //Measurements
         if (_permissions.CanUseAppFeature(AppFeatureType.Msr))
         {
            // Measurements follows the same rule as My Work: a count of 0 still adds the entry,
            // while a missing or negative count leaves it out.
            System.Threading.Tasks.Task.Run(async () =>
            {
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.Msr).ContinueWith(task =>
               {
                  if (task.Result.TryGetValue(AppFeatureType.Msr, out int count) && count >= 0)
                  {
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.Measurements)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<MeasurementList>(),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_measurement),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //EForms
         if (_permissions.CanUseAppFeature(AppFeatureType.Surveys))
         {
            // Gated by the Surveys feature. The count read back uses the Surveys key.
            System.Threading.Tasks.Task.Run(async () =>
            {
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.Surveys).ContinueWith(task =>
               {
                  if (task.Result.TryGetValue(AppFeatureType.Surveys, out int count) && count >= 0)
                  {
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.EForms)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<EformsList, SurveyNavParam>(SurveyNavParam.ForSurveyEntryPoint(SurveyEntryPoint.ForEmployee())),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_eform),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //Stock
         if (_permissions.CanUseAppFeature(AppFeatureType.PartStock))
         {
            // Stock uses the PartStock permission and count, but takes the same user-type icon
            // rule as Move Stock.
            System.Threading.Tasks.Task.Run(async () =>
            {
               await _dataHandler.GetAppFeatureCounts(AppFeatureType.PartStock).ContinueWith(task =>
               {
                  if (task.Result.TryGetValue(AppFeatureType.PartStock, out int count) && count >= 0)
                  {
                     _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.Stock)
                                        {
                                           OnSelected = (item, menuItem) => _navigationService.NavigateTo<StockList>(),
                                           Icon = ContextCompat.GetDrawable(Android.App.Application.Context, _userInfo.MobileUserType == UserType.Warehouse ? Resource.Drawable.ryo_pack_move : Resource.Drawable.ryo_move_stock),
                                           SubText = count.ToString()
                                        });
                  }
               });
            }).Wait();
         }

         //Sync monitor
         if (_permissions.CanUseAppFeature(AppFeatureType.SyncMonitor))
         {
            // SecondaryGroupId places this item with About, Logout and the tools below it, apart
            // from the work items.
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(WelriVio.UI.Properties.Resources.SyncMonitor)
                               {
                                  GroupId = SecondaryGroupId,
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_action_sync),
                                  OnSelected = (item, menuItem) => _navigationService.NavigateTo<WelriVio.Framework.UI.Activities.SyncMonitor>()
                               });
         }

         //About
         _menuItems.Add(new WelriVio.UI.Controls.MenuItem(WelriVio.UI.Properties.Resources.About)
                            {
                               GroupId = SecondaryGroupId,
                               Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_about),
                               OnSelected = (item, menuItem) => _navigationService.NavigateTo<MWOAbout>()
                            });
         //Settings: nothing else opens the framework's settings screen
         _menuItems.Add(new WelriVio.UI.Controls.MenuItem(WelriVio.UI.Properties.Resources.Settings)
                            {
                               GroupId = SecondaryGroupId,
                               Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_about),
                               OnSelected = (item, menuItem) => _navigationService.NavigateTo<WelriVio.Framework.UI.Activities.Settings>()
                            });
         //Logout
         _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.Logout)
                            {
                               GroupId = SecondaryGroupId,
                               Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_logout),
                               OnSelected = async (item, menuItem) => await _app.LogoutAsync()
                            });

         //Database Viewer
         if (_appParameters.IsDatabaseViewerAllowed)
         {
            // Added only when the app parameters allow the database viewer. It then sits after
            // Logout in the support group.
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(WelriVio.UI.Properties.Resources.DatabaseViewer)
                               {
                                  GroupId = SecondaryGroupId,
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_table),
                                  OnSelected = (item, menuItem) => _navigationService.NavigateTo<DatabaseTables>()
                               });
         }

         //Bug Report
         if (_appParameters.IsBugReporterAllowed)
         {
            // The BugReporter is resolved from the container each time the entry is selected, not
            // when the menu is built.
            _menuItems.Add(new WelriVio.UI.Controls.MenuItem(Resources.BugReport)
                               {
                                  GroupId = SecondaryGroupId,
                                  Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ryo_bug_report),
                                  OnSelected = (item, menuItem) => Resolver.Resolve<BugReporter>().ShowDialog()
                               });
         }



         menuItems = _menuItems;
      }

      /// <summary>
      /// Called by Unity during Resolver.BuildUp in the constructor. Each argument is resolved from
      /// the container and copied into the matching field.
      /// </summary>
      [Unity.InjectionMethod]
      public void Initialize(IMWOApplication app, INavigationService navigationService, IAppPermissions permissions, IDataHandler dataHandler, IUser userInfo, IAppNavigationService appNavigation, IAppParameters appParameters)
      {
         _app = app;
         _navigationService = navigationService;
         _permissions = permissions;
         _dataHandler = dataHandler;
         _userInfo = userInfo;
         _appNavigationService = appNavigation;
         _appParameters = appParameters;
      }

      /// <summary>
      /// Fills the header with the app name, the installed package's version name and the logo.
      /// </summary>
      protected override void PrepareHeaderData(View headerView)
      {
         // Sets the header title from the localised resources, so it follows the device language
         // rather than the package label.
         var appName = headerView.FindViewById<TextView>(Resource.Id.header_app_name);
         appName.Text = Resources.mWorkOrder;

         var appVersion = headerView.FindViewById<TextView>(Resource.Id.header_app_version);
         // The version comes from the package manager at runtime, so it matches the installed
         // build.
         var version = headerView.Context.PackageManager.GetPackageInfo(headerView.Context.PackageName, 0).VersionName;
         appVersion.Text = version;

         // The logo is built with the header context's theme so that any theme attributes in the
         // vector drawable resolve.
         VectorDrawableCompat icon = VectorDrawableCompat.Create(headerView.Context.Resources, Resource.Drawable.ic_ryo_logo, headerView.Context.Theme);
         // Tints the logo white with alpha 240 of 255, which is slightly translucent.
         DrawableCompat.SetTint(icon, new Color(255, 255, 255, 240).ToArgb());
         // The tinted drawable replaces whatever image the layout gave header_icon.
         headerView.FindViewById<ImageView>(Resource.Id.header_icon).SetImageDrawable(icon);
      }
   }
}
