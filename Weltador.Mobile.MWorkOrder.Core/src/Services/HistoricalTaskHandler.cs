/*
 * Decides which actions a historical execution-instance screen offers. It counts the matching
 * mobile object EI rows through the data handler, choosing the query by the navigation intent, and
 * offers reuse and stop only when at least one row exists. The constructor stores its dependencies
 * and hands the context provider and both loggers to the DataAccessor base.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.Framework;
using WelriVio.Framework.Data;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Core.Services
{
    public class HistoricalTaskHandler : DataAccessor<AppsDataContext>, IHistoricalTasksHandler
    {
        #region Retrieve Actions For Navigated Historical Task

        public async Task<IEnumerable<ExecutionInstanceActionType>> GetHistoricalTaskActionsAsync(HistoricalExecutionInstancesNavParam parameters)
        {
            List<ExecutionInstanceActionType> actions = new List<ExecutionInstanceActionType>();
            // Null parameters give an empty list rather than an exception.
            if (parameters != null)
            {
                int size = 0;
                // Any intent other than the four listed leaves size at zero, so no actions are
                // returned.
                switch (parameters.Intent)
                {
                    case HistoricalExecutionInstancesNavParam.Intentions.SingleAppEi:
                    case HistoricalExecutionInstancesNavParam.Intentions.SingleEi:
                        // Both single-instance intents query by the EiKey's execution instance and
                        // task sequences.
                        size = (await _dataHandler.GetMobileObjectEiRows(parameters.EiKey.ExecutionInstanceSeq, parameters.EiKey.TaskSeq)).Count();
                        break;
                    case HistoricalExecutionInstancesNavParam.Intentions.MultipleWorkOrder:
                        size = (await _dataHandler.GetMobileObjectEiRowsForWorkOrder(parameters.WoNo)).Count();
                        break;
                    case HistoricalExecutionInstancesNavParam.Intentions.MultipleTask:
                        size = (await _dataHandler.GetMobileObjectEiRowsForTask(parameters.TaskSeq)).Count();
                        break;
                }
                // For example, three matching rows give [AppReuse, Stop], while zero rows give an
                // empty list; the row count itself is only used for this test.
                if (size > 0)
                {
                    actions.Add(ExecutionInstanceActionType.AppReuse);
                    actions.Add(ExecutionInstanceActionType.Stop);
                }
            }
            return actions;
        }

        #endregion

        #region Constructor

        readonly IAppPermissions _permissions;
        readonly IDataHandler _dataHandler;
        readonly IAppsDataContextProvider _db;
        readonly IUser _user;

        readonly ILogger _logger;
        readonly IPerfLogger _perfLogger;
        readonly ISyncController _syncController;

        /// <summary>
        /// The base class receives the same context provider, logger and perf logger that are also
        /// kept in the fields below.
        /// </summary>
        public HistoricalTaskHandler(IAppPermissions permissions,
            IDataHandler data, IAppsDataContextProvider db, IUser user,
            ILogger logger, IPerfLogger perfLogger, ISyncController syncController)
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

        #endregion
    }
}
