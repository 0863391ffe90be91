/*
 * Builds the variable set a command runs with and answers name lookups and writes for its
 * expressions. A name is tried first against the context's own lookup, then against the view data,
 * which reaches the record, the parent views and the page's view state. Variables come from the
 * command's declared vars, and the command options' values are applied on top. The parameter
 * helpers turn "${...}" texts into values and copy values between the context and a record.
 */
using System;
using System.Collections.Generic;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.Execution.Commands
{
    /// <summary>
    /// The values a running command sees: its own variables first, then the record of the view
    /// it runs on.
    /// </summary>
    public sealed class CommandContext : ExecutionContext, IExpressionValueProvider, IStringExpressionValueProvider
    {
        public ViewData ViewData { get; }
        public CpiCommand Command { get; }
        public CommandOptions Options { get; }

        public CommandContext(string projectionName, IMetadata metadata, IExpressionRunner expressionRunner, ViewData viewData, CpiCommand command, CommandOptions options)
            : base(projectionName, metadata, expressionRunner, command?.Name, CreateVars(metadata, command, options))
        {
            ViewData = viewData;
            Command = command;
            Options = options;
        }

        /// <summary>
        /// Declared vars are created first with their metadata type. An option whose name is not
        /// declared gets a new variable with an empty type info, so options can add variables as
        /// well as set them. The outcome of TrySetValue is ignored.
        /// </summary>
        private static IReadOnlyDictionary<string, VariableStorage> CreateVars(IMetadata metadata, CpiCommand command, CommandOptions options)
        {
            var vars = new Dictionary<string, VariableStorage>();
            if (command?.Vars != null)
            {
                foreach (var v in command.Vars)
                {
                    vars[v.Key] = new VariableStorage(metadata, v.Key, v.Value);
                }
            }

            if (options?.Vars != null)
            {
                foreach (var v in options.Vars)
                {
                    if (!vars.TryGetValue(v.Key, out var storage))
                    {
                        vars[v.Key] = storage = new VariableStorage(metadata, v.Key, new CpiTypeInfo());
                    }

                    storage.TrySetValue(v.Value);
                }
            }

            return vars;
        }

        public bool TryGetParamValue(string name, out object value)
        {
            if (TryGetValue(name, out value))
            {
                return true;
            }

            return ViewData != null && ViewData.TryGetValue(name, out value);
        }

        /// <summary>
        /// "${Name}" gives the value of a variable or record attribute, a text with ${...} parts
        /// gives the text with them filled in, and anything else is the value itself.
        /// </summary>
        public object ReadParamValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            // Applies only when one placeholder spans the whole text. For "${OrderNo}" (10
            // characters), Substring(2, 7) yields "OrderNo" and the raw value is returned with its
            // type kept. "${A}x${B}" also starts and ends right but contains a second "${", so it
            // goes to interpolation instead.
            if (value.StartsWith("${") && value.EndsWith("}") && value.IndexOf("${", 2) < 0)
            {
                // Whether the lookup succeeded is ignored; the out value is returned either way.
                TryGetParamValue(value.Substring(2, value.Length - 3), out var result);
                return result;
            }

            // Texts with embedded placeholders come back as interpolated strings, and texts
            // without any are returned unchanged.
            return value.Contains("${") ? ExpressionRunner.InterpolateString(value, this) : value;
        }

        /// <summary>
        /// Writes each value, read in this context, into the named attribute of the record.
        /// </summary>
        public void ReadParamsInto(IReadOnlyDictionary<string, string> values, RecordData record)
        {
            foreach (var value in values)
            {
                // The outcome of each record Assign is ignored.
                record.Assign(value.Key, ReadParamValue(value.Value));
            }
        }

        /// <summary>
        /// Writes each value, read from the record, into the named variable or attribute of this context.
        /// </summary>
        public void Assign(IReadOnlyDictionary<string, string> values, RecordData record)
        {
            // The reverse of ReadParamsInto: keys name targets in this context, and values are
            // read by the record's own ReadParamValue. Writes go through the routed Assign below.
            foreach (var value in values)
            {
                ((IExpressionValueProvider)this).Assign(value.Key, record.ReadParamValue(value.Value));
            }
        }

        /// <summary>
        /// Both interfaces resolve through TryGetParamValue, so expressions see the context's own
        /// values before view data.
        /// </summary>
        bool IExpressionValueProvider.TryGetValue(string propertyName, out object value) => TryGetParamValue(propertyName, out value);

        bool IStringExpressionValueProvider.TryGetValue(string propertyName, out object value) => TryGetParamValue(propertyName, out value);

        bool IStringExpressionValueProvider.TryGetFormattedValue(string propertyName, out string value)
        {
            value = null;
            if (!TryGetParamValue(propertyName, out var raw))
            {
                return false;
            }

            value = WelriVio.AppData.Formatters.AttributeFormatter.FormatValue(raw);
            return true;
        }

        bool IExpressionValueProvider.Assign(string name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Only the root before the first dot decides the target. For "Item.Qty" the root
            // "Item" is looked up among the variables; if it is one, the whole name is written
            // through the context's variable assignment. Otherwise the write goes to the view
            // data, and false is returned when there is none.
            var dot = name.IndexOf('.');
            if (Vars.ContainsKey(dot < 0 ? name : name.Substring(0, dot)))
            {
                return Assign(name, value);
            }

            return ViewData != null && ViewData.Assign(name, value);
        }
    }
}
