using System.Collections.Generic;

namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
    internal sealed class ListGet : ListFunction
    {
        public const string FunctionName = "Get";

        public ListGet()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            MarbleList list = PrepareList(context, parameters[0]);
            // A missing index fails the procedure instead of returning null.
            long? index = parameters[1].GetInteger();
            if (!index.HasValue)
            {
                throw context.Fail(string.Format("Invalid index '{0}'", index));
            }
            // The long is narrowed to int before indexing, and range handling is left to the
            // MarbleList indexer.
            return list[(int) index.Value];
        }
    }
}
