/*
 * Writes a journal entry that records why a task step was cancelled. JournalHelper builds the row
 * from the work task, the cancel options and the current user, and it is saved in a data context
 * supplied by the DataAccessor base class.
 */
using System;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Utility;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using System.Threading.Tasks;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    public class TaskStepsHandler : DataAccessor<AppsDataContext>, ITaskStepsHandler
    {
        private readonly IAppsDataContextProvider _db;

        private readonly ILogger _logger;

        private readonly IPerfLogger _perfLogger;

        private readonly IUser _userInfo;

        public TaskStepsHandler(IAppsDataContextProvider db, ILogger logger, IPerfLogger perfLogger, IUser userInfo)
            : base(db, logger, perfLogger)
        {
            _db = db;
            _logger = logger;
            _perfLogger = perfLogger;
            _userInfo = userInfo;
        }

        public async Task AddJournalCancelReason(WorkTask workTask, CancelTaskStepOptions cancelTaskStepOptions)
        {
            // The row is inserted and submitted within the same callback, so the entry is saved by
            // the time the returned task completes.
            await WithDataContextAsync(ctx =>
            {
                WorkOrderJournalRow journal = JournalHelper.CreateTaskStepJournalData(ctx, workTask, cancelTaskStepOptions, _userInfo);
                ctx.WorkOrderJournals.InsertOnSubmit(journal);
                ctx.SubmitChanges(true);
            }, "AddJournalCancelReason");
        }
    }
}
