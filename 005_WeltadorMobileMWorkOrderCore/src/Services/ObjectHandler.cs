namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    using Weltador.Mobile.MWorkOrder.Core.Interfaces;
    using Weltador.Mobile.MWorkOrder.Data;
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using Weltador.Mobile.MWorkOrder.Data.Interfaces;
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
            var queryTask = WithDataContextAsync(ctx =>
            {
                // Every object action the user's permissions allow, in menu order; historical
                // tasks also need the historical tasks permission.
                var actionTypes = new[]
                {
                    ObjectActionType.Spares, ObjectActionType.TypeDesignation, ObjectActionType.TechnicalData, ObjectActionType.Measurements,
                    ObjectActionType.Structure, ObjectActionType.Questionnaires, ObjectActionType.NewWorkOrder, ObjectActionType.HistoricalTasks,
                };
                return actionTypes.Where(x => _permissions.CanUseObjectAction(x) && (x != ObjectActionType.HistoricalTasks || _permissions.CanUseHistoricalTasks())).ToArray();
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
                ctx.PerformToggleTechnicalDataApprove(techSpecNo);
                // The stored toggle is submitted before the object reference is read, so the query
                // below sees its effect.
                ctx.SubmitChanges(true);

                // If no reference has this number, objRef is null and the following lines throw.
                var objRef = ctx.TechnicalObjectReferences.FirstOrDefault(x => x.TechnicalSpecNo == techSpecNo);
                ctx.TechnicalObjectReferences.Attach(objRef);
                // The stored flag is the inverse of the argument: true writes FALSE and false
                // writes TRUE.
                objRef.OkYesNo = toggled ? TechnicalObjRefApproved.FALSE : TechnicalObjRefApproved.TRUE;
                // The approval is signed with the current user and local device time.
                objRef.OkSign = this._user.UserId;
                objRef.DtOk = DateTime.Now;

                ctx.SubmitChanges(false);

                // A sync is requested so the change is uploaded without waiting for the next
                // scheduled sync.
                this._syncController.RequestSync();

                return true;
            }, "ToggleTechnicalDataApproved");

            return await queryTask;
        }
    }
}
