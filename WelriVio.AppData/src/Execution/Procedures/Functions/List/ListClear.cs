/*
 * Empties the list resolved by PrepareList from the single argument, and returns null because
 * clearing yields no value.
 */
namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
	internal sealed class ListClear : ListFunction
	{
		public const string FunctionName = "Clear";

		public ListClear() : base(FunctionName, 1) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			var list = PrepareList(context, parameters[0]);

			list.Clear();

			return null;
		}
	}
}
