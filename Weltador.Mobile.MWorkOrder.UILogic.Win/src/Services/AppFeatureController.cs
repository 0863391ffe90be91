/*
 * Builds the tile and action lists the UI shows: top-level app features, work-task actions, object
 * actions, stock actions and stock-move actions. Each one is a feature object with a localized
 * name, a colour and an icon style looked up in the application resources. Each public Get method
 * walks a set of feature or action types and keeps those the permissions service or the workflow
 * allows. It maps each kept type through a private switch-based factory that returns null for
 * unmapped types, and those nulls are dropped. Mobile integration rows are loaded once through the
 * data handler, cached, and split by screen into home tiles and work-order actions. App feature
 * tiles carry a command that routes back into NavigateToAppFeature, which checks permission again
 * before calling the navigation service.
 */
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Windows.UI;
    using Windows.UI.Xaml;
    using WelriVio.UI;
    using WelriVio.Utility;
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Features;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using Data;
    using Data.Enumerations;
    using Data.Interfaces;
    using Data.NavParams;
    using Data.Models;
    using Data.Utility;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;

    /// <summary>
    /// The injected services and the integration cache are shared by all methods. Nothing in this
    /// class clears the cache, so integration rows are read at most once per instance.
    /// </summary>
    public class AppFeatureController : IAppFeatureController
    {
        /// <summary>
        /// A single colour shared by every work-task action tile, covering both workflow actions
        /// and work-order integrations.
        /// </summary>
        private static readonly Color WeltadorPurple = Color.FromArgb(255, 135, 62, 141);
        private readonly IAppNavigationService _navigationService;
        private readonly IDataHandler _dataHandler;
        private readonly IObjectHandler _objectHandler;
        private readonly IExecutionInstanceHandler _executionInstanceHandler;
        private readonly IAppPermissions _permissions;
        private readonly IWorkTaskContext _executionInstanceContext;
        private readonly IUser _userInfo;
        /// <summary>
        /// Null until GetIntegrationsAsync first runs. After that it holds the filtered, sorted
        /// array, and every later call returns that array as is, for both the Home and the
        /// WorkOrder screens.
        /// </summary>
        private IEnumerable<MobileIntegrationRow> _integrations;

        private string Contract { get; set; }
        private string MchCode { get; set; }

        /// <summary>
        /// The constructor only stores its dependencies and loads nothing. The first data read
        /// happens on the first call that needs integrations or actions.
        /// </summary>
        public AppFeatureController(IAppNavigationService navigationService, IDataHandler executionInstanceDataHandler, IWorkTaskContext executionInstanceContext, IAppPermissions permissions, IUser userInfo, IExecutionInstanceHandler eiHandler, IObjectHandler objectHandler)
        {
            _navigationService = navigationService;
            _dataHandler = executionInstanceDataHandler;
            _objectHandler = objectHandler;
            _executionInstanceHandler = eiHandler;
            _permissions = permissions;
            _executionInstanceContext = executionInstanceContext;
            _userInfo = userInfo;
        }

        /// <summary>
        /// Returns a list of app features that the user is allowed to use and are not excluded by the exclude param.
        /// </summary>
        /// <param name="excludeFeatureType">Features excluded for user use.</param>
        public async Task<IEnumerable<AppFeature>> GetAppFeaturesAsync(params AppFeatureType[] excludeFeatureType)
        {

            // Walks every AppFeatureType value in enum order, so tile order follows the enum
            // declaration. Distinct drops repeated values when two enum names share one number, so
            // no tile appears twice.
            var features = new List<AppFeature>();
            foreach (var appFeature in ((AppFeatureType[])System.Enum.GetValues(typeof(AppFeatureType))).Distinct())
            {
                // The comparison with true treats a null exclude array like an empty one. For
                // null, ?.Contains yields null, which is not true, so the feature is kept. For
                // example, exclude = {Home} drops only Home, and exclude = null keeps every
                // permitted type.
                if (_permissions.CanUseAppFeature(appFeature) && excludeFeatureType?.Contains(appFeature) != true)
                {
                    // Integration can pass the checks above, but CreateAppFeature has no case for
                    // it and returns null. No generic Integration tile is added, and integration
                    // tiles come only from the block below.
                    var appFeatureItem = CreateAppFeature(appFeature);
                    if (appFeatureItem != null)
                    {
                        features.Add(appFeatureItem);
                    }
                }
            }
            // The same exclusion rule written out by hand: integration tiles are added unless the
            // caller excluded Integration, and then only if the user may use that feature.
            if (excludeFeatureType == null || !excludeFeatureType.Contains(AppFeatureType.Integration))
            {
                if (_permissions.CanUseAppFeature(AppFeatureType.Integration))
                {
                    // Adds one tile per Home-screen integration row, appended after the built-in
                    // features and kept in the cached DisplayOrder-then-Name order.
                    var integrationFeatures = await CreateHomeIntegrationFeatures();
                    if (integrationFeatures != null)
                    {
                        features.AddRange(integrationFeatures);
                    }
                }
            }
            return features;
        }


        /// <summary>
        /// Creates app feature for AppFeatureType param.
        /// </summary>
        /// <param name="featureType">Feature used to create AppFeature item</param>
        public AppFeature CreateAppFeature(AppFeatureType featureType)
        {
            // Created as an ActionFeature but returned as AppFeature. Type, colour and command are
            // set before the switch, so the default branch throws away an already-built object
            // instead of returning a partly filled one.
            AppFeature item = new ActionFeature();
            item.Type = featureType;
            item.Color = featureType.ToUmaColor().ToColor();
            // The command hands the clicked feature back to NavigateToAppFeature, which reads its
            // Type to decide where to go.
            item.NavigateCommand = Command.FromMethod<AppFeature>(NavigateToAppFeature);
            switch (featureType)
            {
                case AppFeatureType.Home:
                    item.Name = Resources.Home;
                    // The as Style cast gives null when the resource is not a Style, leaving the
                    // tile without an icon style instead of throwing a cast error.
                    item.IconStyle = Application.Current.Resources["HomeIconStyle"] as Style;
                    // Only Home and NewWorkOrder set HasCount to false here. The other cases leave
                    // whatever value the feature class starts with.
                    item.HasCount = false;
                    break;
                case AppFeatureType.WorkOrders:
                    item.Name = Resources.MyWork;
                    item.IconStyle = Application.Current.Resources["WorkOrdersIconStyle"] as Style;
                    break;
                case AppFeatureType.Objects:
                    item.Name = Resources.Objects;
                    item.IconStyle = Application.Current.Resources["ObjectsIconStyle"] as Style;
                    break;
                case AppFeatureType.Measurements:
                    item.Name = Resources.Measurements;
                    item.IconStyle = Application.Current.Resources["MeasuresIconStyle"] as Style;
                    break;
                case AppFeatureType.Stock:
                    item.Name = Resources.Stock;
                    // Stock and StockMove choose their icon by MobileUserType. AssetManagement
                    // users get the asset-management style, and every other user type gets the
                    // field-service one.
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["StockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["StockFieldServiceIconStyle"] as Style;
                    }
                    break;
                case AppFeatureType.StockMove:
                    item.Name = Resources.MoveStock;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["IncomingStockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["IncomingStockFieldServiceIconStyle"] as Style;
                    }
                    break;
                case AppFeatureType.Questionnaires:
                    item.Name = Resources.EForms;
                    item.IconStyle = Application.Current.Resources["EFormsIconStyle"] as Style;
                    break;
                case AppFeatureType.NewWorkOrder:
                    item.Name = Resources.NewWorkOrder;
                    item.IconStyle = Application.Current.Resources["NewWorkOrderIconStyle"] as Style;
                    item.HasCount = false;
                    break;
                case AppFeatureType.PoolTasks:
                    item.Name = Resources.PoolWork;
                    item.IconStyle = Application.Current.Resources["PoolWorkOrderIconStyle"] as Style;
                    break;
                // Any type without a case returns null, including Integration, and
                // GetAppFeaturesAsync skips it.
                default:
                    return null;
            }

            return item;
        }

        /// <summary>
        /// Creates a collection of AppFeature items from the focused execution instance integrations
        /// and adds them to the item list of AppFeatures.
        /// </summary>
        public async Task<IEnumerable<AppFeature>> CreateHomeIntegrationFeatures()
        {
            // Reads through the shared cache, so calling this after
            // GetExecutionInstanceActionsAsync (or before it) costs only one database read in
            // total.
            var integrations = await GetIntegrationsAsync();
            var list = new List<AppFeature>();
            foreach (var value in integrations)
            {
                // Only Home-screen rows become tiles here. WorkOrder-screen rows are turned into
                // task actions by CreateIntegrationFeaturesOnTaskAction.
                if (value.Screen == MobileIntegrationScreen.Home)
                {
                    var item = new AppFeature();
                    item.NavigateCommand = Command.FromMethod<AppFeature>(NavigateToAppFeature);
                    item.Type = AppFeatureType.Integration;
                    // The row is kept on the item because NavigateToAppFeature passes it to the
                    // navigation service when the tile is used.
                    item.Integration = value;
                    item.Color = AppFeatureType.Integration.ToUmaColor().ToColor();
                    item.Name = value.Name;
                    item.IconStyle = Application.Current.Resources["WoActionIntegrationIconStyle"] as Style;
                    item.HasCount = false;
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Tries to navigate to appfeature. If user haves rights to navigate to AppFeatureType
        /// </summary>
        /// <param name="appFeature">param describes the feature to navigate to</param>
        private void NavigateToAppFeature(AppFeature appFeature)
        {
            // Permission is checked again when the command runs, not only when the list was built,
            // so a tile whose feature is no longer permitted does nothing. Integration tiles need
            // the Integration permission at this point.
            if (_permissions.CanUseAppFeature(appFeature.Type))
            {
                if (appFeature.Type == AppFeatureType.NewWorkOrder)
                {
                    // To ensure clean param.
                    var param = NewWorkNavParam.ForNewWorkOrder();
                    _navigationService.NavigateToNewWork(param);
                }
                else if (appFeature.Type == AppFeatureType.Integration)
                {
                    // The user's integration parameters are read at the moment of the click and
                    // sent together with the row stored on the tile.
                    var parameters = _userInfo.GetIntegrationParameters();
                    _navigationService.NavigateToIntegrationAsync(appFeature.Integration, parameters);
                }
                else
                {
                    // Every other feature type goes through the single type-based navigation call.
                    _navigationService.NavigateToFeature(appFeature.Type);
                }
            }
        }

        /// <summary>
        /// Fetches giving executioninstance actions from database,
        /// creates actionfeatures from them and returns them in a list
        /// </summary>
        public async Task<IEnumerable<ActionFeature>> GetExecutionInstanceActionsAsync(WorkTask wt)
        {
            // The handler's result is enumerated directly, and its order sets the order of the
            // workflow action tiles.
            var actionFeatures = _executionInstanceHandler.GetExecutionInstanceActionsAsync(wt);
            var list = new List<ActionFeature>();

            foreach (var ei in actionFeatures)
            {
                // Each action is checked against the workflow for this task, one after another.
                // Actions the workflow forbids, or that have no mapping, come back null and are
                // left out.
                var item = await CreateExecutionInstanceActionFeature(ei, wt);
                if (item != null)
                {
                    list.Add(item);
                }
            }
            // Work-order integrations are appended after all workflow actions, so they always sit
            // at the end of the returned list.
            var integrations = await CreateIntegrationFeaturesOnTaskAction();
            if (integrations != null)
            {
                list.AddRange(integrations);
            }
            return list;
        }

        /// <summary>
        /// Creates a collection of AppFeature items from the focused execution instance integrations
        /// and adds them to the item list of AppFeatures.
        /// </summary>
        private async Task<IEnumerable<ActionFeature>> CreateIntegrationFeaturesOnTaskAction()
        {
            // Uses the same cache as CreateHomeIntegrationFeatures, so the rows are fetched only
            // once per controller.
            var integrations = await GetIntegrationsAsync();
            var list = new List<ActionFeature>();
            foreach (var value in integrations)
            {
                // Only WorkOrder-screen rows become task actions. Home-screen rows are used for
                // the app feature tiles instead.
                if (value.Screen == MobileIntegrationScreen.WorkOrder)
                {
                    var item = new ActionFeature();
                    item.Integration = value;
                    // These items carry Action = Integration and the row itself. No workflow check
                    // is made for them, and no command is attached here.
                    item.Action = ExecutionInstanceActionType.Integration;
                    item.Color = WeltadorPurple;
                    item.Name = value.Name;
                    item.IconStyle = Application.Current.Resources["WoActionIntegrationIconStyle"] as Style;
                    list.Add(item);
                }
            }
            return list;
        }
        /// <summary>
        /// Creates actionfeature item from the giving ExecutionInstanceActionType.
        /// Returns created value.
        /// </summary>
        /// <param name="action">Executioninstance action that is translated to actionfeature</param>
        private async Task<ActionFeature> CreateExecutionInstanceActionFeature(ExecutionInstanceActionType action, WorkTask workTask)
        {
            // The action type is first mapped to a workflow action, and the data handler then
            // decides for the given task whether it is allowed. A disallowed action returns null
            // before any item is built. Because this check runs before the switch, even action
            // types with no case still cost a workflow lookup.
            var workFlowAction = WorkflowHelper.GetWorkflowActionForEIActionType(action);
            if (!await _dataHandler.IsActionAllowedByWorkflow(workTask, workFlowAction))
            {
                return null;
            }

            ActionFeature item = new ActionFeature();
            item.Action = action;
            // Every workflow action tile gets the same WeltadorPurple colour, whatever its type.
            item.Color = WeltadorPurple;
            switch (action)
            {
                case ExecutionInstanceActionType.Materials:
                    item.Name = Resources.Materials;
                    item.IconStyle = Application.Current.Resources["WoActionMaterialIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Tools:
                    item.Name = Resources.ToolsAndFacilities;
                    item.IconStyle = Application.Current.Resources["WoActionToolsAndFacilitiesIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Expenses:
                    item.Name = Resources.Expenses;
                    item.IconStyle = Application.Current.Resources["WoActionExpensesIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Pictures:
                    item.Name = Resources.Pictures;
                    item.IconStyle = Application.Current.Resources["WoActionPicturesIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Time:
                    item.Name = Resources.Time;
                    item.IconStyle = Application.Current.Resources["WoActionTimeIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Questionnaires:
                    item.Name = Resources.EForms;
                    item.IconStyle = Application.Current.Resources["WoActionEFormsIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.PurchaseRequest:
                    item.Name = Resources.PurchaseRequest;
                    item.IconStyle = Application.Current.Resources["WoActionPurchaseIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Returns:
                    item.Name = Resources.Returns;
                    item.IconStyle = Application.Current.Resources["WoActionReturnsIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Journal:
                    item.Name = Resources.Journal;
                    item.IconStyle = Application.Current.Resources["WoActionJournalIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Measures:
                    item.Name = Resources.Measures;
                    item.IconStyle = Application.Current.Resources["WoActionMeasuresIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.DocumentManagement:
                    item.Name = Resources.DocumentManagement;
                    item.IconStyle = Application.Current.Resources["WoActionDocumentsIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.TaskSteps:
                    item.Name = Resources.TaskSteps;
                    item.IconStyle = Application.Current.Resources["WoActionRouteIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.Reporting:
                    item.Name = Resources.Reporting;
                    item.IconStyle = Application.Current.Resources["WoActionReportingIconStyle"] as Style;
                    break;
                // ConnectedWa, LinkedTasks and Reporting share the same reporting icon style and
                // differ only in their names.
                case ExecutionInstanceActionType.ConnectedWa:
                    item.Name = Resources.ConnectedWa;
                    item.IconStyle = Application.Current.Resources["WoActionReportingIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.NewTask:
                    item.Name = Resources.AddTask;
                    item.IconStyle = Application.Current.Resources["WoActionNewTaskIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.NewWorkOrder:
                    item.Name = Resources.NewWorkOrder;
                    item.IconStyle = Application.Current.Resources["NewWorkOrderIconStyle"] as Style;
                    // NewWorkOrder and NewNonWork switch HasCount off. The other actions keep the
                    // default value of the class.
                    item.HasCount = false;
                    break;
                case ExecutionInstanceActionType.LinkedTasks:
                    item.Name = Resources.LinkedTasks;
                    item.IconStyle = Application.Current.Resources["WoActionReportingIconStyle"] as Style;
                    break;
                case ExecutionInstanceActionType.NewNonWork:
                    item.Name = Resources.NewWork;
                    item.IconStyle = Application.Current.Resources["WoActionNewWorkIconStyle"] as Style;
                    item.HasCount = false;
                    break;
                // Action types without a case return null even after the workflow allowed them, so
                // they never appear in the list.
                default:
                    return null;
            }

            return item;

        }

        /// <summary>
        /// Returns a list of object feature items for the object's actions.
        /// </summary>
        /// <param name="contract">Site of the object.</param>
        /// <param name="code">Code of the object.</param>
        public async Task<IEnumerable<ObjectActionFeature>> GetObjectActionsAsync(string contract, string code)
        {
            // Contract and code are passed unchanged to the object handler. Result order follows
            // the handler's list, and action types the factory cannot map are dropped.
            var features = new List<ObjectActionFeature>();
            foreach (ObjectActionType objectInstance in await _objectHandler.GetObjectActionsAsync(contract, code))
            {
                var item = CreateObjectActionFeature(objectInstance);
                if (item != null)
                {
                    features.Add(item);
                }
            }
            return features;
        }

        /// <summary>
        /// Creates object action feature from the giving object action.
        /// Returns created value.
        /// </summary>
        /// <param name="action">Object action that is translated to action feature</param>
        private ObjectActionFeature CreateObjectActionFeature(ObjectActionType action)
        {
            ObjectActionFeature item = new ObjectActionFeature();
            // All object actions share one fixed colour, which is set before the switch, so only
            // name and icon vary by case.
            item.Action = action; item.Color = Color.FromArgb(255, 194, 0, 105);
            switch (action)
            {
                case ObjectActionType.Spares:
                    item.Name = Resources.Spares;
                    item.IconStyle = Application.Current.Resources["TwoCogsIconStyle"] as Style;
                    break;
                case ObjectActionType.TechnicalData:
                    item.Name = Resources.TechnicalData;
                    item.IconStyle = Application.Current.Resources["ObjTechDataIconStyle"] as Style;
                    break;
                case ObjectActionType.TypeDesignation:
                    item.Name = Resources.TypeDesignation;
                    item.IconStyle = Application.Current.Resources["GenericListIconStyle"] as Style;
                    break;
                case ObjectActionType.Measurements:
                    item.Name = Resources.Measurements;
                    item.IconStyle = Application.Current.Resources["MeasuresIconStyle"] as Style;
                    break;
                case ObjectActionType.Structure:
                    item.Name = Resources.Structure;
                    item.IconStyle = Application.Current.Resources["ObjStructureIconStyle"] as Style;
                    break;
                case ObjectActionType.Questionnaires:
                    item.Name = Resources.EForms;
                    item.IconStyle = Application.Current.Resources["ObjEFormsIconStyle"] as Style;
                    break;
                // Reuses the icon style of the NewWorkOrder app tile but, unlike that tile, leaves
                // HasCount unchanged.
                case ObjectActionType.NewWorkOrder:
                    item.Name = Resources.NewWorkOrder;
                    item.IconStyle = Application.Current.Resources["NewWorkOrderIconStyle"] as Style;
                    break;
                default:
                    // Object action types without a case return null, and GetObjectActionsAsync
                    // skips them.
                    return null;
            }
            return item;
        }

        /// <summary>
        /// Creates stock action features and returns the list of created features.
        /// Only the action allowed feature set by user are added to the returning list.
        /// </summary>
        public IEnumerable<StockActionFeature> GetStockActions()
        {
            // A fixed list: only these three stock actions can ever be offered, in this order,
            // whatever other StockActionType values exist.
            var types = new List<StockActionType>() { StockActionType.Locations, StockActionType.Orders, StockActionType.Reservations };
            var features = new List<StockActionFeature>();
            foreach (StockActionType inventory in types)
            {
                // Filters by permission and keeps the list order. For example, if the user may use
                // Orders and Reservations but not Locations, the result is [Orders, Reservations].
                if (_permissions.CanUseStockAction(inventory))
                {
                    var items = CreateStockActionFeature(inventory);
                    if (items != null)
                    {
                        features.Add(items);
                    }
                }

            }
            return features;
        }

        /// <summary>
        /// Creates a stock action feature from the giving stock action.
        /// Returns the created value.
        /// </summary>
        /// <param name="action">Invetory action from which the item is created</param>
        private StockActionFeature CreateStockActionFeature(StockActionType action)
        {
            var item = new StockActionFeature();
            // Every stock action tile gets the same fixed colour, set before the switch.
            item.Action = action; item.Color = Color.FromArgb(255, 150, 192, 58);
            switch (action)
            {
                case StockActionType.Locations:
                    item.Name = Resources.Location;
                    item.IconStyle = Application.Current.Resources["LocationsIconStyle"] as Style;
                    break;
                case StockActionType.Orders:
                    item.Name = Resources.Orders;
                    item.IconStyle = Application.Current.Resources["SparePartsIconStyle"] as Style;
                    break;
                case StockActionType.Reservations:
                    item.Name = Resources.Reservations;
                    item.IconStyle = Application.Current.Resources["GenericListIconStyle"] as Style;
                    break;
                default:
                    return null;
            }
            return item;
        }

        /// <summary>
        /// Gets inventory Stock Move actions and adds new working features
        /// </summary>
        public IEnumerable<StockMoveActionFeature> GetInventoryActions()
        {
            // Seven inventory actions in a fixed order. This order is the order of the returned
            // tiles, minus those the user may not use.
            var types = new List<InventoryActionType>()
            {
                InventoryActionType.IncomingStock,
                InventoryActionType.IncomingTransportTasks,
                InventoryActionType.OutgoingStock,
                InventoryActionType.AddTransportTask,
                InventoryActionType.PlannedIncomingTasks,
                InventoryActionType.UnplannedOutgoingStock,
                InventoryActionType.UnplannedIncomingStock
            };
            var features = new List<StockMoveActionFeature>();
            foreach (InventoryActionType inventory in types)
            {
                // Uses the inventory-specific permission check, separate from the stock action
                // check in GetStockActions.
                if (_permissions.CanUseInventoryAction(inventory))
                {
                    var items = CreateStockMoveActionFeature(inventory);
                    if (items != null)
                    {
                        features.Add(items);
                    }
                }

            }
            return features;
        }

        /// <summary>
        /// Create StockMove actionfeature items
        /// </summary>
        private StockMoveActionFeature CreateStockMoveActionFeature(InventoryActionType action)
        {
            var item = new StockMoveActionFeature();
            // One fixed colour for all stock-move tiles, applied before the type is examined.
            item.Action = action; item.Color = Color.FromArgb(255, 54, 155, 48);
            switch (action)
            {
                case InventoryActionType.IncomingStock:
                    item.Name = Resources.IncomingStock;
                    // Every case follows the same pattern: the name comes from the action type,
                    // and the icon is the asset-management variant for AssetManagement users and
                    // the field-service variant for everyone else.
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["IncomingStockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["IncomingStockFieldServiceIconStyle"] as Style;
                    }
                    break;
                case InventoryActionType.IncomingTransportTasks:
                    item.Name = Resources.IncomingTransportTasks;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["IncomingTransportTaskAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["IncomingTransportTaskFieldServiceIconStyle"] as Style;
                    }

                    break;
                case InventoryActionType.OutgoingStock:
                    item.Name = Resources.OutgoingStock;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["OutgoingStockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["OutgoingStockFieldServiceIconStyle"] as Style;
                    }
                    break;
                case InventoryActionType.AddTransportTask:
                    item.Name = Resources.AddTransportTask;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["AddTransportTaskAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["AddTransportTaskFieldServiceIconStyle"] as Style;
                    }

                    break;
                case InventoryActionType.PlannedIncomingTasks:
                    item.Name = Resources.PlannedIncomingTasks;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["PlannedIncomingTasksAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["PlannedIncomingTasksFieldServiceIconStyle"] as Style;
                    }

                    break;
                case InventoryActionType.UnplannedOutgoingStock:
                    item.Name = Resources.UnplannedOutgoingStock;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["UnplannedOutgoingStockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["UnplannedOutgoingStockFieldServiceIconStyle"] as Style;
                    }
                    break;
                case InventoryActionType.UnplannedIncomingStock:
                    item.Name = Resources.UnplannedIncomingStock;
                    if (_userInfo.MobileUserType == UserType.AssetManagement)
                    {
                        item.IconStyle = Application.Current.Resources["UnplannedIncomingStockAssetManagementIconStyle"] as Style;
                    }
                    else
                    {
                        item.IconStyle = Application.Current.Resources["UnplannedIncomingStockFieldServiceIconStyle"] as Style;
                    }

                    break;
                // Types outside the seven cases return null and are skipped by
                // GetInventoryActions.
                default:
                    return null;
            }
            return item;
        }

        /// <summary>
        /// Gets focused executioninstance's integrations from database
        /// that can be used in mobile.
        /// </summary>
        private async Task<IEnumerable<MobileIntegrationRow>> GetIntegrationsAsync()
        {
            // Loads lazily on the first call. An empty result is cached as an empty array, which
            // is not null, so the data is never read again for this instance even when no rows
            // came back.
            if (_integrations == null)
            {
                var rows = await _dataHandler.GetMobileIntegrationsAsync();
                // Keeps rows whose FeatureType is All or Mobile, sorts by DisplayOrder and then by
                // Name, and materializes the result with ToArray so the filter and sort run only
                // once. Example: rows (2,"B"), (1,"Z"), (1,"A") become (1,"A"), (1,"Z"), (2,"B").
                _integrations = rows.Where(x => x.FeatureType == MobileExtFeatureType.All || x.FeatureType == MobileExtFeatureType.Mobile)
                    .OrderBy(x => x.DisplayOrder).ThenBy(x => x.Name).ToArray();
            }

            return _integrations;
        }
    }
}
