using System.Collections.Generic;

namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
    internal sealed class ListRemove : ListFunction
    {
        public const string FunctionName = "Remove";

        public ListRemove()
            : base(FunctionName, 2)
        {
        }

        protected override object OnExecute(ProcedureContext context, FuncParam[] parameters)
        {
            // Removes at most one entry per call, the one whose index GetIndex returns.
            MarbleList list = PrepareList(context, parameters[0]);
            object item = parameters[1].GetValue();
            int i = list.GetIndex(context, item);
            // Any negative index is treated as not found; nothing is removed and false is
            // returned.
            if (i >= 0) 
            {
                list.RemoveAt(i);
                return true;
            }
            return false;
        }
    }
}
