using System.Collections.Generic;

namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
    internal sealed class ListIndexOf : ListFunction
    {
        public const string FunctionName = "IndexOf";

        public ListIndexOf()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            // The value is looked up with the context passed in, and GetIndex's result is returned
            // as it is.
            MarbleList list = PrepareList(context, parameters[0]);
            object value = parameters[1].GetValue();
            return list.GetIndex(context, value);
        }
    }
}
