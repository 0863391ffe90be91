/*
 * Deletes every stored transaction session and sets SessionId to null on every transition row that
 * still points at a session, then returns true.
 */
using System.Linq;
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Data.Transitions;
using WelriVio.Utility;

namespace WelriVio.AppData.Execution.Procedures.Functions.Sync
{
    internal sealed class SyncClearAllTransactionSessions : SyncFunction
    {
        public const string FunctionName = "ClearAllTransactionSessions";

        public SyncClearAllTransactionSessions() : base(FunctionName, 0)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            var transactionSessions = context.DbDataContext.TransactionSessions.ToList();
            context.DbDataContext.TransactionSessions.DeleteAllOnSubmit(transactionSessions);
            
            Logger.Current.Information($"Cleared {transactionSessions.Count} Transaction Session(s).");
            
            // The deletes and these SessionId updates are only queued until SubmitChanges below,
            // so all of them are written in one submit. Both logged counts come from the loaded
            // lists, not from confirmed writes.
            var transitionRows = context.DbDataContext.TransitionRows.Where(x => x.SessionId != null).ToList();
            
            foreach (var transitionRow in transitionRows)
            {
                context.DbDataContext.TransitionRows.Attach(transitionRow);
                transitionRow.SessionId = null;
            }

            Logger.Current.Information($"{transitionRows.Count} Transition(s) were cleared from Transaction Session(s).");
            context.DbDataContext.SubmitChanges(false);
            return true;
        }
    }
}
