/*
 * Reads equipment object data through the data context that the DataAccessor base passes to each
 * callback, and combines it with the user's permissions for one site. GetObjectActionsAsync builds
 * the actions offered for an object. Permission checks choose the work-task actions, and local
 * functions that query the same context add step, survey, technical-data, spare-part and
 * commissioning actions. ToggleTechnicalDataApproved runs the toggle on the context, saves, and
 * stamps the technical reference with the approval state, user and time. It then saves again and
 * asks for a sync.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data.Models;
    using Weltador.Mobile.MWorkOrder.Data.Utility;
    using WelriVio.Data;
    using WelriVio.Framework;
    using WelriVio.Framework.Data;
    using WelriVio.Utility;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// The data handler responsible for retrieving objects from the database
    /// </summary>
    public partial class ObjectHandler : DataAccessor<AppsDataContext>, IObjectHandler
    {
        private readonly IAppPermissions _permissions;
        private readonly IDataHandler _dataHandler;
        private readonly IAppsDataContextProvider _db;
        private readonly IUser _user;
        private readonly ILogger _logger;
        private readonly IPerfLogger _perfLogger;
        private readonly ISyncController _syncController;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectHandler"/> class.
        /// </summary>
        /// <param name="permissions">the permissions</param>
        /// <param name="data">the data handler</param>
        /// <param name="db">the database</param>
        /// <param name="user">the current user</param>
        /// <param name="logger">the logger</param>
        /// <param name="perfLogger">the logger</param>
        public ObjectHandler(IAppPermissions permissions, IDataHandler data, IAppsDataContextProvider db, IUser user, ILogger logger, IPerfLogger perfLogger, ISyncController syncController)
            : base(db, logger, perfLogger)
        {
            _permissions = permissions;
            _dataHandler = data;
            _user = user;
            _logger = logger;
            _perfLogger = perfLogger;
            _syncController = syncController;
            _db = db;
        }

        /// <summary>
        /// Gets the  actions of an object
        /// </summary>
        /// <param name="contract">The site</param>
        /// <param name="code">The object code</param>
        /// <returns>Colleciton of object action type</returns>
        public async Task<IEnumerable<ObjectActionType>> GetObjectActionsAsync(string contract, string code)
        {
            // Filled by the callback below, so entries are added in rule order before Distinct
            // runs.
            var actionTypes = new List<ObjectActionType>();

            var queryTask = WithDataContextAsync(ctx =>
            {
                //// AddObjectActions
                var allowed = 0;
                // Counts how many of these five statuses the user may view for the site. Any one
                // is enough: a user who can view only Released tasks gets 1, and so gets both the
                // new-task and planned-task actions.
                allowed += this._permissions.UserCanViewTasksByStatus(PMAction.Authorized, contract).Any() ? 1 : 0;
                allowed += this._permissions.UserCanViewTasksByStatus(PMAction.Invoiced, contract).Any() ? 1 : 0;
                allowed += this._permissions.UserCanViewTasksByStatus(PMAction.LockedForInvoicing, contract).Any() ? 1 : 0;
                allowed += this._permissions.UserCanViewTasksByStatus(PMAction.Created, contract).Any() ? 1 : 0;
                allowed += this._permissions.UserCanViewTasksByStatus(PMAction.Released, contract).Any() ? 1 : 0;

                if (allowed > 0)
                {
                    actionTypes.Add(ObjectActionType.OpenNewWorkTask);

                    actionTypes.Add(ObjectActionType.OpenPlannedTasks);
                }
                else
                {
                    // A user who may view only planned or started tasks can open the work task.
                    var nonPlanning = 0;
                    // Reached only when none of the five statuses above is viewable, so
                    // OpenWorkTask never appears together with OpenNewWorkTask.
                    nonPlanning += this._permissions.UserCanViewTasksByStatus(PMAction.Planned, contract).Any() ? 1 : 0;
                    nonPlanning += this._permissions.UserCanViewTasksByStatus(PMAction.Started, contract).Any() ? 1 : 0;

                    if (nonPlanning > 0)
                    {
                        actionTypes.Add(ObjectActionType.OpenWorkTask);
                    }
                }

                if (HasMultipleStepTasks(code))
                {
                    actionTypes.Add(ObjectActionType.RegisterSteps);
                }

                if (HasRequestedAndInProgressSurvey(code))
                {
                    actionTypes.Add(ObjectActionType.ReportSurvey);
                }

                if (HasSurveysOutstanding(code))
                {
                    actionTypes.Add(ObjectActionType.OutstandingSurveys);
                }

                if (HasTechnicalInfo(code))
                {
                    actionTypes.Add(ObjectActionType.ViewTechnicalInfo);
                }

                // Added for every object, whatever the permissions or data.
                actionTypes.Add(ObjectActionType.ViewLocation);

                if (_permissions.IsObjectInventoryAccountingAndControlEnabled(contract))
                {
                    actionTypes.Add(ObjectActionType.FindSparePart);
                }

                // Commissioning needs three things: the site option, an object whose domain is not
                // Common, and at least one of the three related modules. With only Measurements
                // enabled the count is 1 and the action is added.
                if (_permissions.IsOptimizedCommissioningEnabled(contract))
                {
                    // AddObjectShowCommissioningAction
                    if (UowHelper.GetDomainForObjectInContract(code, contract) != UowGroupType.Common)
                    {
                        // Reuses the status counter from above, so it must be reset before the
                        // module checks.
                        allowed = 0;
                        allowed += this._permissions.IsRelatedModuleEnabled(RelatedModuleOption.PropertyControl, contract) ? 1 : 0;
                        allowed += this._permissions.IsRelatedModuleEnabled(RelatedModuleOption.CounterReading, contract) ? 1 : 0;
                        allowed += this._permissions.IsRelatedModuleEnabled(RelatedModuleOption.Measurements, contract) ? 1 : 0;

                        if (allowed > 0)
                        {
                            actionTypes.Add(ObjectActionType.ShowCommissioning);
                        }
                    }
                }

                // The list is filled inside the data context callback, so the result is complete
                // only once the awaited task finishes. Rules that open the same screen give one
                // entry.
                return actionTypes.Distinct().ToArray();

                // The object's work tasks, surveys and technical data, read with this context.
                bool HasMultipleStepTasks(string mchCode)
                {
                    // Uses the site captured from the outer method. Only the object code comes in
                    // as a parameter.
                    var taskSeqs = ctx.JtTasks.Where(x => x.ActualObjectId == mchCode && x.ActualObjectSite == contract).Select(x => x.TaskSeq).ToArray();
                    // Steps are loaded into memory before grouping. The result is true when any
                    // single task has more than one step: if task 10 has two steps and task 11 has
                    // one, it returns true.
                    return ctx.JtTaskSteps.Where(x => taskSeqs.Contains(x.TaskSeq)).ToArray().GroupBy(x => x.TaskSeq).Any(x => x.Count() > 1);
                }

                // True when any survey answer for the object at this site still has TempAnswer set
                // to True.
                bool HasRequestedAndInProgressSurvey(string mchCode) =>
                    ctx.MobileWoSurveyAnswers.Where(x => x.MchCode == mchCode && x.MchCodeContract == contract && x.TempAnswer == FndBoolean.True).Any();

                bool HasSurveysOutstanding(string mchCode) =>
                    SurveyHelper.GetSurveyCount(ctx, SurveyEntryPoint.ForObject(contract, mchCode)) > 0;

                bool HasTechnicalInfo(string mchCode)
                {
                    // With no equipment object for the code and site, the method returns false
                    // without querying references.
                    var obj = ctx.EquipmentObjects.FirstOrDefault(x => x.MchCode == mchCode && x.Contract == contract);
                    // A reference matches either the object's own key or the key of its type.
                    return obj != null && ctx.TechnicalObjectReferences.Where(x => x.KeyRef == obj.KeyRef || x.KeyValue == obj.TypeKeyValue).Any();
                }
            }, "GetObjectActions");

            return await queryTask;
        }

        /// <summary>
        /// Toggles the technical data approved
        /// </summary>
        /// <param name="techSpecNo">The tech spec number</param>
        /// <param name="toggled">A flag indicating if it has been toggled</param>
        /// <returns>A boolean to indicate success</returns>
        public async Task<bool> ToggleTechnicalDataApproved(long techSpecNo, bool toggled)
        {
            var queryTask = WithDataContextAsync(ctx =>
            {
                // The toggle is performed and saved before the reference is read back, so the read
                // sees the saved state.
                ctx.PerformToggleTechnicalDataApprove(techSpecNo);
                ctx.SubmitChanges(true);

                var objRef = ctx.TechnicalObjectReferences.FirstOrDefault(x => x.TechnicalSpecNo == techSpecNo);
                ctx.TechnicalObjectReferences.Attach(objRef);
                // The stored value is the inverse of the flag: toggled true writes FALSE, and
                // false writes TRUE.
                objRef.OkYesNo = toggled ? TechnicalObjRefApproved.FALSE : TechnicalObjRefApproved.TRUE;
                // Records who changed the approval and when, using the device's local time.
                objRef.OkSign = this._user.UserId;
                objRef.DtOk = DateTime.Now;

                ctx.SubmitChanges(false);

                // The sync is requested only after the second save, so the stamped values are
                // already in the database when it runs.
                this._syncController.RequestSync();

                return true;
            }, "ToggleTechnicalDataApproved");

            return await queryTask;
        }
    }
}
