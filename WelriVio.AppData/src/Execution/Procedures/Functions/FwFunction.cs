/*
 * Base class for functions that procedures call by namespace and name. Execute checks the argument
 * count, wraps each raw argument in a FuncParam bound to the context, and hands that array to the
 * subclass's OnExecute. OnExecute's return value is then wrapped in an ExecuteResult.
 */
using System;

namespace WelriVio.AppData.Execution.Procedures.Functions
{
    internal abstract class FwFunction
    {
        public string Namespace { get; }
        public string Name { get; }
        public int ParametersCount { get; }

        public FwFunction(string ns, string name, int parametersCount)
        {
            // Empty strings are rejected the same way as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(ns))
                throw new ArgumentNullException(nameof(ns));
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));

            Namespace = ns;
            Name = name;
            ParametersCount = parametersCount;
        }

        public ExecuteResult Execute(ProcedureContext context, object[] parameters)
        {
            // A negative ParametersCount turns this check off. With a count of 2, a null array
            // counts as 0 arguments and fails, while 2 arguments pass.
            if (ParametersCount >= 0 && (parameters?.Length ?? 0) != ParametersCount)
                throw context.Fail($"Invalid parameters in procedure call to '{Namespace}.{Name}'");

            // Convert from object to FuncParam[] to make handling number and string conversion easier.
            var funcParams = new FuncParam[parameters?.Length ?? 0];

            if (parameters != null)
            {
                for (var i = 0; i < parameters.Length; i++)
                    funcParams[i] = new FuncParam(context, parameters[i]);
            }

            return new ExecuteResult(OnExecute(context, funcParams));
        }

        protected abstract object OnExecute(ProcedureContext context, FuncParam[] parameters);
    }
}
