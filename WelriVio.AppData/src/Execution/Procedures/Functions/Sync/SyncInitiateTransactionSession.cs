/*
 * Creates a new open transaction session with the given ID and saves it at once. The checks run in
 * order: empty ID, then duplicate ID, then any other open session. Each failed check throws
 * ProcedureException, so this function never opens a second session while one is still open.
 */
using WelriVio.AppData.Model;
using WelriVio.Data;
using WelriVio.Utility;
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Sync
{
	internal sealed class SyncInitiateTransactionSession : SyncFunction
	{
		public const string FunctionName = "InitiateTransactionSession";

		public SyncInitiateTransactionSession() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string sessionId = parameters[0].GetString();
			if (string.IsNullOrEmpty(sessionId))
			{
				throw new ProcedureException("SessionId parameter of Sync.InitiateTransactionSession cannot be null.");
			}
			if (context.DbDataContext.TransactionSessions.Any(x => x.SessionId == sessionId))
			{
				throw new ProcedureException($"Transaction Session with ID '{sessionId}' already exists.");
			}
			// Sessions removed by ClearTransactionSession no longer block a new one, because that
			// function deletes the row rather than closing it.
			if (context.DbDataContext.TransactionSessions.Any(x => x.IsOpen == true))
			{
				throw new ProcedureException($"There is already another open Transaction Session.");
			}

			FndTransactionSession transactionSession = new FndTransactionSession();
			transactionSession.SessionId = sessionId;
			transactionSession.IsOpen = true;
			context.DbDataContext.TransactionSessions.InsertOnSubmit(transactionSession);
			context.DbDataContext.SubmitChanges();

			Logger.Current.Information($"Transaction Session with ID '{transactionSession.SessionId}' was initiated.");

			return true;
		}
	}
}
