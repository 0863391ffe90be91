using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Walks commands and procedures with every step they run, following the actions, functions
    /// and procedures they call into their offline procedures, and the variables of their
    /// expressions. Subclasses override the Visit methods they care about.
    /// </summary>
    public abstract class MetadataVisitor
    {
        protected IMetadata Metadata { get; }

        /// <summary>
        /// Holds for the visitor's lifetime: a procedure, action or function reached again, also
        /// through a call cycle, is walked only once.
        /// </summary>
        private readonly HashSet<object> _visitedCalls = new HashSet<object>();

        protected MetadataVisitor(IMetadata metadata)
        {
            Metadata = metadata;
        }

        /// <summary>
        /// A command without steps has nothing to walk, and null steps are skipped.
        /// </summary>
        protected virtual void VisitCommand(string projectionName, CpiCommand command)
        {
            if (command.Execute == null)
                return;

            foreach (var execute in command.Execute)
            {
                if (execute != null)
                    VisitCommandExecute(projectionName, command, execute);
            }
        }

        protected virtual void VisitCommandExecute(string projectionName, CpiCommand command, CpiExecute execute)
        {
            // The call itself is visited before the steps under its results.
            VisitCall(projectionName, execute.Call);

            if (execute.Result != null)
            {
                // Every result branch is walked, whichever one would run, and each nested step
                // goes through the same method.
                foreach (var branch in execute.Result.Values)
                {
                    if (branch == null)
                        continue;

                    foreach (var child in branch)
                    {
                        if (child != null)
                            VisitCommandExecute(projectionName, command, child);
                    }
                }
            }
        }

        protected virtual void VisitAction(string projectionName, CpiAction action, string name)
        {
            // Actions are looked up as procedures named "Action<name>", e.g. "Action<Release>" for
            // "Release". Without metadata, or with no such procedure, nothing is walked.
            var proc = Metadata?.FindProcedure(projectionName, "Action<" + name + ">");
            if (proc != null)
                VisitProcedure(projectionName, proc);
        }

        protected virtual void VisitFunction(string projectionName, CpiFunction function, string name)
        {
            // Functions are looked up as procedures named "Function<name>"; without a match
            // nothing is walked.
            var proc = Metadata?.FindProcedure(projectionName, "Function<" + name + ">");
            if (proc != null)
                VisitProcedure(projectionName, proc);
        }

        /// <summary>
        /// Parameters come first, then each layer in order with its variables before its steps.
        /// </summary>
        protected virtual void VisitProcedure(string projectionName, CpiProc proc)
        {
            if (proc.Parameters != null)
            {
                foreach (var parameter in proc.Parameters)
                    VisitProcedureParameter(proc, parameter);
            }

            if (proc.Layers == null)
                return;

            foreach (var layer in proc.Layers)
            {
                if (layer == null)
                    continue;

                if (layer.Vars != null)
                {
                    foreach (var var in layer.Vars)
                        VisitProcedureVar(proc, layer, var);
                }

                if (layer.Execute != null)
                {
                    foreach (var execute in layer.Execute)
                    {
                        if (execute != null)
                            VisitProcedureExecute(projectionName, proc, layer, execute);
                    }
                }
            }
        }

        protected virtual void VisitProcedureParameter(CpiProc proc, CpiParam parameter)
        {
        }

        protected virtual void VisitProcedureVar(CpiProc proc, CpiProcLayer layer, CpiParam var)
        {
        }

        protected virtual void VisitProcedureExecute(string projectionName, CpiProc proc, CpiProcLayer layer, CpiExecute execute)
        {
            // Create and query steps go to their own hooks instead of VisitCall, so a query's
            // variables are reached only through its Where.
            switch (execute.Call?.Args)
            {
                case CpiCreateCallArgs create:
                    VisitProcCallCreate(proc, create);
                    break;
                case CpiQueryCallArgs query:
                    VisitProcCallQuery(projectionName, proc, layer, query);
                    break;
                default:
                    VisitCall(projectionName, execute.Call);
                    break;
            }

            // Nested steps keep the procedure and layer of the step that holds them.
            if (execute.Result != null)
            {
                foreach (var branch in execute.Result.Values)
                {
                    if (branch == null)
                        continue;

                    foreach (var child in branch)
                    {
                        if (child != null)
                            VisitProcedureExecute(projectionName, proc, layer, child);
                    }
                }
            }
        }

        protected virtual void VisitProcCallCreate(CpiProc proc, CpiCreateCallArgs args)
        {
        }

        protected virtual void VisitProcCallQuery(string projectionName, CpiProc proc, CpiProcLayer layer, CpiQueryCallArgs args)
        {
            if (args.Where != null)
                VisitExpressionToken(projectionName, args.Where);
        }

        /// <summary>
        /// Walks a JsonLogic tree; each {"var": name} or {"var": [name, default]} gives its name
        /// token to VisitExpressionVar.
        /// </summary>
        protected void VisitExpressionToken(string projectionName, JToken token)
        {
            // Values other than objects and arrays hold no variables.
            switch (token)
            {
                case JObject obj:
                    foreach (var property in obj.Properties())
                    {
                        // The value of "var" is not walked further. In {"var": ["a.b", 0]} the
                        // name "a.b" is reported and the default 0 is not.
                        if (property.Name == "var")
                        {
                            var name = property.Value is JArray array ? array.First : property.Value;
                            // An empty array or a name that is not a string reports nothing.
                            if (name != null && name.Type == JTokenType.String)
                                VisitExpressionVar(projectionName, name);
                        }
                        else
                        {
                            VisitExpressionToken(projectionName, property.Value);
                        }
                    }
                    break;
                case JArray list:
                    foreach (var item in list)
                        VisitExpressionToken(projectionName, item);
                    break;
            }
        }

        protected virtual void VisitExpressionVar(string projectionName, JToken token)
        {
        }

        private void VisitExpression(string projectionName, CpiExpression expression)
        {
            if (expression?.JsonLogic != null)
                VisitExpressionToken(projectionName, expression.JsonLogic);
        }

        private void VisitCall(string projectionName, CpiExecuteCall call)
        {
            switch (call?.Args)
            {
                case CpiActionCallArgs action:
                    // An action of another projection is looked up there; otherwise the caller's
                    // projection is used.
                    VisitActionCall(action.Projection ?? projectionName, action.Name);
                    break;
                case CpiFunctionCallArgs function:
                    VisitFunctionCall(function.Projection ?? projectionName, function.Name);
                    break;
                case CpiProcCallArgs procCall:
                    // Procedures are found only in the caller's projection; Add answers false for
                    // one already walked.
                    var proc = Metadata?.FindProcedure(projectionName, procCall.Name);
                    if (proc != null && _visitedCalls.Add(proc))
                        VisitProcedure(projectionName, proc);
                    break;
                case CpiUploadCallArgs upload:
                    // An upload is walked as the call it wraps.
                    VisitCall(projectionName, upload.Call);
                    break;
                case CpiIfCallArgs ifArgs:
                    // When present, the offline expression is walked instead of Expression.
                    VisitExpression(projectionName, ifArgs.OfflineExpression ?? ifArgs.Expression);
                    break;
                case CpiWhileCallArgs whileArgs:
                    VisitExpression(projectionName, whileArgs.Expression);
                    break;
                case CpiSetCallArgs setArgs:
                    VisitExpression(projectionName, setArgs.Expression);
                    break;
                case CpiReturnCallArgs returnArgs:
                    VisitExpression(projectionName, returnArgs.Return);
                    break;
            }
        }

        private void VisitActionCall(string projectionName, string name)
        {
            // Without a name no lookup is made.
            if (string.IsNullOrEmpty(name))
                return;

            var action = Metadata?.FindAction(projectionName, name);
            if (action != null && _visitedCalls.Add(action))
                VisitAction(projectionName, action, name);
        }

        private void VisitFunctionCall(string projectionName, string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            var function = Metadata?.FindFunction(projectionName, name);
            if (function != null && _visitedCalls.Add(function))
                VisitFunction(projectionName, function, name);
        }
    }
}
