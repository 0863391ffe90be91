/*
 * Reports whether a transaction session with the given ID exists, whether open or not. An empty or
 * null ID throws ProcedureException rather than returning false.
 */
using System.Linq;

namespace WelriVio.AppData.Execution.Procedures.Functions.Sync
{
	internal sealed class SyncTransactionSessionExists : SyncFunction
	{
		public const string FunctionName = "TransactionSessionExists";

		public SyncTransactionSessionExists() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			string sessionId = parameters[0].GetString();
			if (string.IsNullOrEmpty(sessionId))
			{
				throw new ProcedureException("SessionId parameter of Sync.TransactionSessionExists cannot be null.");
			}
			if (context.DbDataContext.TransactionSessions.Any(x => x.SessionId == sessionId))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
