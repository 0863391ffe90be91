/*
 * Resolves the list from the single argument and returns how many items it holds, widened to long
 * before it is returned.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
	internal sealed class ListCount : ListFunction
	{
		public const string FunctionName = "Count";

		public ListCount() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			var list = PrepareList(context, parameters[0]);
			return (long)list.Count;
		}
	}
}
