using WelriVio.Utility;
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
	/// <summary>
	/// Adds a new value to a list. If the value type does not match the list item type, an exception is thrown.
	/// </summary>
	internal sealed class ListAdd : ListFunction
	{
		public const string FunctionName = "Add";

		public ListAdd() : base(FunctionName, 2) { }

		protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
		{
			var list = PrepareList(context, parameters[0]);
			var input = parameters[1].GetValue();
			// A value that cannot be converted to the list's item type fails the procedure instead
			// of being skipped.
			if (!list.TryConvertAndAdd(input))
			{
				var srcValueStr = ExecutionUtils.ValueToPreviewString(input);
				throw context.Fail($"Failed to add to list '{parameters[0].RawValue}'. Item type does not match list datatype." +
					$"{Environment.NewLine}Value = {srcValueStr}");
			}
			return null;
		}
	}
}
