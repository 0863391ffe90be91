/*
 * Recursively turns a parsed JsonLogic token into a LINQ expression tree. Objects become
 * operations, booleans become bool constants, and every other scalar becomes a DynamicValue
 * constant. ParseOperation reads the single operator key, turns its arguments into an array, and
 * hands them to helpers that send each argument back through Parse. AsDynamic and AsBool add
 * conversions so that operands meet as DynamicValue or as bool. Both are internal, and
 * StringExpressionParser reuses them. A JSON array is accepted only as the list of "in", which
 * ParseIn reads directly instead of passing it to Parse.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace WelriVio.AppData.Expressions
{
    /// <summary>
    /// Turns a JsonLogic rule into an expression tree. Conditions give bool nodes, values give
    /// DynamicValue nodes; an operator whose name holds a dot, such as "String.ToUpper", is a
    /// method call.
    /// </summary>
    internal static class JsonLogicParser
    {
        public static Expression Parse(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ParseOperation((JObject)token);
                case JTokenType.Array:
                    throw new ExpressionException("A JsonLogic array is only allowed as the list of 'in'");
                case JTokenType.Boolean:
                    return Expression.Constant(token.Value<bool>());
                default:
                    // Numbers, strings and null end up here. An int is widened to long, so a JSON
                    // 5 becomes 5L, while a double or string passes unchanged.
                    return WeltadorExpression.Value(((JValue)token).Value is int i ? (long)i : ((JValue)token).Value);
            }
        }

        private static Expression ParseOperation(JObject json)
        {
            var properties = json.Properties().ToArray();
            if (properties.Length != 1)
                throw new ExpressionException($"A JsonLogic operation needs exactly one operator: {json.ToString(Newtonsoft.Json.Formatting.None)}");

            var op = properties[0].Name;
            var argsToken = properties[0].Value;
            // A single argument that is not an array becomes a one-element array, so {"!": true}
            // and {"!": [true]} parse the same.
            var args = argsToken is JArray array ? array.ToArray() : new[] { argsToken };

            switch (op)
            {
                case "var":
                    return ParseVar(args);
                case "==":
                case "===":
                    return Compare(ExpressionType.Equal, args);
                case "!=":
                case "!==":
                    return Compare(ExpressionType.NotEqual, args);
                case "<":
                    return Compare(ExpressionType.LessThan, args);
                case "<=":
                    return Compare(ExpressionType.LessThanOrEqual, args);
                case ">":
                    return Compare(ExpressionType.GreaterThan, args);
                case ">=":
                    return Compare(ExpressionType.GreaterThanOrEqual, args);
                case "and":
                    // The arguments are folded left, so [a, b, c] gives (a && b) && c. Aggregate
                    // has no seed here, so an empty argument list throws
                    // InvalidOperationException.
                    return args.Select(x => AsBool(Parse(x))).Aggregate(Expression.AndAlso);
                case "or":
                    return args.Select(x => AsBool(Parse(x))).Aggregate(Expression.OrElse);
                case "!":
                    // Only the first argument is read, and any further ones are ignored.
                    return Expression.Not(AsBool(Parse(args[0])));
                case "!!":
                    return AsBool(Parse(args[0]));
                case "if":
                case "?:":
                    return ParseIf(args, 0);
                case "in":
                    return ParseIn(args);
                case "+":
                    return Arithmetic(ExpressionType.Add, args);
                case "-":
                    // One argument means unary minus, so {"-": [3]} gives -3. Two or more
                    // arguments subtract from left to right.
                    return args.Length == 1 ? Expression.Negate(AsDynamic(Parse(args[0]))) : Arithmetic(ExpressionType.Subtract, args);
                case "*":
                    return Arithmetic(ExpressionType.Multiply, args);
                case "/":
                    return Arithmetic(ExpressionType.Divide, args);
                case "%":
                    return Arithmetic(ExpressionType.Modulo, args);
                case "cat":
                    // The fold is seeded with an empty string value, so {"cat": ["a", 1]} becomes
                    // ("" + "a") + 1. Expression.Add resolves the + operator of DynamicValue.
                    return args.Select(x => AsDynamic(Parse(x))).Aggregate((Expression)WeltadorExpression.Value(string.Empty), Expression.Add);
                default:
                    // The index must be greater than 0, so "String.ToUpper" becomes a method call
                    // while ".x" or a name with no dot is rejected.
                    if (op.IndexOf('.') > 0)
                        return WeltadorExpression.Method(op, args.Select(x => AsDynamic(Parse(x))).ToArray());
                    throw new ExpressionException($"JsonLogic operator '{op}' is not supported");
            }
        }

        private static Expression ParseVar(JToken[] args)
        {
            // The explicit string conversion gives null for a JSON null, which the next check
            // rejects.
            var name = (string)args[0];
            if (name == null)
                throw new ExpressionException("A JsonLogic 'var' needs a name");

            Expression var = WeltadorExpression.VarAccess(name);
            if (args.Length > 1)
            {
                var fallback = AsDynamic(Parse(args[1]));
                // With a default, {"var": ["x", 0]} becomes x == null ? 0 : x. The same access
                // node appears twice in the tree.
                var = Expression.Condition(Expression.Equal(var, WeltadorExpression.Value(null)), fallback, var);
            }

            return var;
        }

        /// <summary>
        /// Three operands of &lt; or &lt;= test that the middle one lies between the others.
        /// </summary>
        private static Expression Compare(ExpressionType type, JToken[] args)
        {
            // With a single operand this throws. The message shows the ExpressionType name, such
            // as "LessThan", not the JsonLogic symbol.
            if (args.Length < 2)
                throw new ExpressionException($"JsonLogic '{type}' needs two operands");

            var operands = args.Select(x => AsDynamic(Parse(x))).ToArray();
            Expression result = Expression.MakeBinary(type, operands[0], operands[1]);
            // Every adjacent pair is compared, for any of these operators. Three operands a, b, c
            // give a op b && b op c.
            for (var i = 2; i < operands.Length; i++)
                result = Expression.AndAlso(result, Expression.MakeBinary(type, operands[i - 1], operands[i]));

            return result;
        }

        private static Expression ParseIf(JToken[] args, int start)
        {
            // Condition and value pairs nest to the right. [c1, v1, c2, v2, v3] gives c1 ? v1 :
            // (c2 ? v2 : v3), and [c, v] gives c ? v : null.
            if (start >= args.Length)
                return WeltadorExpression.Value(null);

            if (start == args.Length - 1)
                return AsDynamic(Parse(args[start]));

            return Expression.Condition(AsBool(Parse(args[start])), AsDynamic(Parse(args[start + 1])), ParseIf(args, start + 2));
        }

        private static Expression ParseIn(JToken[] args)
        {
            // The second argument must be a literal JSON array. An expression that yields a list,
            // such as a var, is rejected.
            if (args.Length != 2 || !(args[1] is JArray list) || list.Count == 0)
                throw new ExpressionException("JsonLogic 'in' needs a value and a non-empty list");

            return WeltadorExpression.In(AsDynamic(Parse(args[0])), list.Select(x => AsDynamic(Parse(x))).ToList());
        }

        private static Expression Arithmetic(ExpressionType type, JToken[] args)
        {
            // This is a left fold with no seed. {"+": [x]} returns x itself, and an empty list
            // throws.
            return args.Select(x => AsDynamic(Parse(x))).Aggregate((x, y) => Expression.MakeBinary(type, x, y));
        }

        /// <summary>
        /// A DynamicValue node is returned unchanged. Any other node is wrapped in a Convert, which
        /// the expression library builds from a conversion operator of DynamicValue.
        /// </summary>
        internal static Expression AsDynamic(Expression expression)
            => expression.Type == typeof(DynamicValue) ? expression : Expression.Convert(expression, typeof(DynamicValue));

        internal static Expression AsBool(Expression expression)
            => expression.Type == typeof(bool) ? expression : Expression.Convert(expression, typeof(bool));
    }
}
