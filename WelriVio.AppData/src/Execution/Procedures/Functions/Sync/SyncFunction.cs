/*
 * Base for functions registered under the "Sync" namespace; subclasses supply a name and an
 * argument count.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.Sync
{
	internal abstract class SyncFunction : FwFunction
	{
		public const string FunctionNamespace = "Sync";

		protected SyncFunction(string name, int argCount) : base(FunctionNamespace, name, argCount)
		{
		}
	}
}
