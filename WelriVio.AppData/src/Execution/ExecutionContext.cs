/*
 * Holds the named variables of one run and serves them to expressions and interpolated strings. A
 * path is split at its first dot into a variable name and an attribute path inside that variable's
 * storage. TryGetValue does all reads, and GetValue and TryGetFormattedValue build on it; Assign
 * uses the same split to write. Errors are built by Fail, which puts the context's Name in front
 * of the message and lets subclasses choose the exception type through NewException. Method calls
 * are looked up among the built-in functions, and the full set is searched only when the context
 * is a ProcedureContext.
 */
using System;
using System.Collections.Generic;
using WelriVio.AppData.Execution.Procedures;
using WelriVio.AppData.Execution.Procedures.Functions;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Metadata;

namespace WelriVio.AppData.Execution
{
    /// <summary>
    /// The variables of one run, readable by expressions and interpolated strings. A path
    /// "Var.Attribute" reads an attribute of a record held in Var; a method "Ns.Name" in an
    /// expression calls the procedure function of that name.
    /// </summary>
    public abstract class ExecutionContext : IExpressionValueProvider, IStringExpressionValueProvider
    {
        /// <summary>
        /// One shared empty map, so a context built without variables answers every lookup with
        /// "not found" instead of failing on a null dictionary.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, VariableStorage> NoVars = new Dictionary<string, VariableStorage>();

        public string ProjectionName { get; }
        public IMetadata Metadata { get; }
        public IExpressionRunner ExpressionRunner { get; }
        public string Name { get; }
        public IReadOnlyDictionary<string, VariableStorage> Vars { get; }

        protected ExecutionContext(string projectionName, IMetadata metadata, IExpressionRunner expressionRunner, string name,
            IReadOnlyDictionary<string, VariableStorage> vars = null)
        {
            ProjectionName = projectionName;
            Metadata = metadata ?? throw new ArgumentNullException(nameof(metadata));
            ExpressionRunner = expressionRunner ?? throw new ArgumentNullException(nameof(expressionRunner));
            Name = name;
            Vars = vars ?? NoVars;
        }

        /// <summary>
        /// Subclasses override this to produce their own exception type; every error that Fail
        /// builds goes through here.
        /// </summary>
        protected virtual ExecutionException NewException(string message) => new ExecutionException(message);

        public ExecutionException Fail(string message) => NewException(Name == null ? message : Name + ": " + message);

        public bool TryGetValue(string propertyName, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(propertyName))
                return false;

            // Only the first dot splits: for "Order.Customer.Name" the variable is "Order", and
            // "Customer.Name" is passed to that variable's storage as the structure path.
            var dot = propertyName.IndexOf('.');
            var varName = dot < 0 ? propertyName : propertyName.Substring(0, dot);
            if (!Vars.TryGetValue(varName, out var storage))
                return false;

            if (dot < 0)
            {
                value = storage.Value;
                return true;
            }

            return storage.TryGetStructureValue(propertyName.Substring(dot + 1), out value);
        }

        public object GetValue(string name)
        {
            if (!TryGetValue(name, out var value))
                throw Fail($"Unknown variable '{name}'");
            return value;
        }

        /// <summary>
        /// The value is converted to the variable's declared type; an unknown variable or a value
        /// that does not convert fails the run.
        /// </summary>
        public bool Assign(string name, object value)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var dot = name.IndexOf('.');
            var varName = dot < 0 ? name : name.Substring(0, dot);
            if (!Vars.TryGetValue(varName, out var storage))
                throw Fail($"Unknown variable '{varName}'");

            // A plain name replaces the whole value; a dotted name writes one attribute inside the
            // stored structure. A false result from the storage becomes an exception, so this
            // method returns true or throws.
            var assigned = dot < 0 ? storage.TrySetValue(value) : storage.TrySetStructureValue(name.Substring(dot + 1), value);
            if (!assigned)
                throw Fail($"Failed to assign {ExecutionUtils.ValueToPreviewString(value)} to '{name}'");

            return true;
        }

        public bool TryGetFormattedValue(string propertyName, out string value)
        {
            value = null;
            if (!TryGetValue(propertyName, out var raw))
                return false;

            value = AttributeFormatter.FormatValue(raw);
            return true;
        }

        public bool TryCallMethod(string methodName, object[] args, out object result)
        {
            result = null;
            // A null args array counts as zero arguments. Outside a ProcedureContext only
            // functions that FindPure accepts can be found.
            var function = this is ProcedureContext ? FwFunctions.Find(methodName, args?.Length ?? 0) : FwFunctions.FindPure(methodName, args?.Length ?? 0);
            if (function == null)
                return false;

            // For a context that is not a ProcedureContext this passes null as the procedure
            // context; FindPure has already limited the lookup to the namespaces it allows.
            var executeResult = function.Execute(this as ProcedureContext, args);
            result = executeResult.Value;
            return true;
        }

        public string InterpolateString(string str, bool localize) => ExpressionRunner.InterpolateString(str, this, localize);
    }
}
