/*
 * Base class for the List functions. Its shared helper turns a list parameter into a MarbleList
 * bound to a collection variable in the procedure context, so every list function works on the
 * same stored object.
 */
using WelriVio.Metadata.Cpi;
using System;
using System.Collections.Generic;

namespace WelriVio.AppData.Execution.Procedures.Functions.List
{
    internal abstract class ListFunction : FwFunction
    {
        public const string FunctionNamespace = "List";

        public ListFunction(string name, int argCount)
            : base(ListFunction.FunctionNamespace, name, argCount)
        {
        }

        /// <summary>
        /// The parameter must name a variable that the context knows as a collection, or
        /// context.Fail is thrown. When the stored value is not yet a MarbleList, it is wrapped: an
        /// enumerable is copied in, and any other value, including null, gives an empty list. The
        /// wrapper is assigned back to the variable, so later changes such as removals are seen by
        /// later calls.
        /// </summary>
        protected static MarbleList PrepareList(ProcedureContext context, FuncParam listParam)
        {
            string variableName = listParam.GetVariableName();
            if (string.IsNullOrEmpty(variableName)) 
            {
                throw context.Fail(string.Format("Invalid list '{0}'", listParam.RawValue));
			}
            CpiParam variableInfo = context.GetVarInfo(variableName);
            if (variableInfo == null || !variableInfo.IsCollection) 
            {
				throw context.Fail("Invalid list '" + variableName + "'");
            }
            object value = context.GetValue(variableName);
            MarbleList list = value as MarbleList;
            if (list == null) 
            {
                IEnumerable<object> items = value as IEnumerable<object>;
                list = items == null ? new MarbleList(variableInfo) : new MarbleList(items, variableInfo);
                context.Assign(variableName, list);
            }
            return list;
        }
    }
}
