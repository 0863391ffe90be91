/*
 * Deletes a transaction session by ID and detaches every transition row that carries that ID by
 * setting its SessionId to null. Both changes are committed by a single SubmitChanges call. The
 * function returns true only when the session existed and at least one transition was cleared.
 */
using WelriVio.Data;
using WelriVio.AppData.Model;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Sync
{
	internal sealed class SyncClearTransactionSession : SyncFunction
	{
		public const string FunctionName = "ClearTransactionSession";

		public SyncClearTransactionSession() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string sessionId = parameters[0].GetString();
			if (string.IsNullOrEmpty(sessionId))
			{
				throw new ProcedureException("SessionId parameter of Sync.ClearTransactionSession cannot be null.");
			}

			FndTransactionSession transactionSession = context.DbDataContext.TransactionSessions.FirstOrDefault(x => x.SessionId == sessionId);
			// An unknown ID is logged as an error and returns false, with nothing changed.
			if (transactionSession == null)
			{
				Logger.Current.Error($"Transaction Session with ID '{sessionId}' does not exist.");
				return false;
			}

			// The deletion is only queued here; the row is removed by the SubmitChanges below,
			// together with the transition updates.
			context.DbDataContext.TransactionSessions.DeleteOnSubmit(transactionSession);
			Logger.Current.Information($"Transaction Session with ID '{transactionSession.SessionId}' was deleted.");

			var transitionsToClear = context.DbDataContext.TransitionRows.Where(x => x.SessionId == sessionId);
			int transitionsCount = 0;

			foreach (var transition in transitionsToClear)
			{
				context.DbDataContext.TransitionRows.Attach(transition);
				transition.SessionId = null;
				transitionsCount += 1;
			}

			context.DbDataContext.SubmitChanges();

			// The session has already been deleted when this returns false, so false does not mean
			// that nothing changed.
			if (transitionsCount == 0)
			{
				Logger.Current.Warning($"No Transitions found for Transaction Session '{transactionSession.SessionId}'.");
				return false;
			}

			Logger.Current.Information($"{transitionsCount} Transition(s) were cleared from Transaction Session '{transactionSession.SessionId}'.");

			return true;
		}
	}
}
