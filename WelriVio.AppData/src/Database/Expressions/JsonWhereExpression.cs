/*
 * Turns a JsonLogic where clause into an expression tree in two rewriting passes. When an
 * execution context is given, variable references are rewritten against it first. Attribute
 * references are then resolved against the data source under the optional alias, and the result is
 * kept in Expression.
 */
using System;
using System.Linq.Expressions;
using WelriVio.AppData.Execution;
using WelriVio.AppData.Expressions;
using Newtonsoft.Json.Linq;

namespace WelriVio.AppData.Database.Expressions
{
    internal sealed class JsonWhereExpression
    {
        internal Expression Expression { get; }

        /// <summary>
        /// Passes a null context and alias, so the variable pass is skipped and only attribute
        /// resolution runs.
        /// </summary>
        internal JsonWhereExpression(EntityDataSource dataSource, JObject where)
            : this(dataSource, where, null, null)
        {
        }

        internal JsonWhereExpression(EntityDataSource dataSource, JObject where, ExecutionContext context, string alias)
        {
            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            if (where == null)
                throw new ArgumentNullException("where");

            Expression expression = WeltadorExpression.FromJsonLogic(where);
            if (context != null)
            {
                expression = ValueReplacer.Rewrite(expression, context, delegate(string path)
                {
                    // Paths under the alias are never treated as variables. With alias "e",
                    // "e.Name" gives false, while "user.Id" is tested by its first segment "user"
                    // against context.Vars.
                    if (alias != null && path.StartsWith(alias + "."))
                        return false;
                    string name = path;
                    int dot = path.IndexOf('.');
                    if (dot >= 0)
                        name = name.Substring(0, dot);

                    return (context != null && context.Vars.ContainsKey(name));
                });
            }
            expression = AttributeFindAndReplacer.Rewrite(expression, dataSource, alias);
            Expression = expression;
        }
    }
}
