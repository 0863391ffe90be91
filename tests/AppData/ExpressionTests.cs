/*
 * Unit tests for ExpressionRunner: JsonLogic conditions and computed values are evaluated against
 * a dictionary of work order values, along with failure and default handling and string
 * interpolation. Each test builds a CpiExpression from JSON text and a fresh Values set, so no
 * test sees another test's assignments. Values is the provider the runner reads from: it looks
 * names up in the dictionary, formats them with the invariant culture, stores assignments and
 * resolves no method calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using WelriVio.AppData.Expressions;
using WelriVio.Metadata.Cpi;
using Xunit;

namespace Weltador.Mobile.MWorkOrder.Tests.AppData
{
    public class ExpressionTests
    {
        /// <summary>
        /// xUnit constructs the class for each test, so each test gets a runner of its own.
        /// </summary>
        private readonly ExpressionRunner _runner = new ExpressionRunner(null);

        private static CpiExpression Rule(string json) => new CpiExpression { JsonLogic = JToken.Parse(json) };

        /// <summary>
        /// Qty is a long and Price a double, so the computed cases can check the result's numeric
        /// type; Customer is present but null.
        /// </summary>
        private static Values WorkOrder() => new Values
        {
            ["State"] = "Released",
            ["Qty"] = 3L,
            ["Price"] = 2.5,
            ["Planned"] = new DateTime(2024, 3, 1, 8, 30, 0),
            ["Customer"] = null
        };

        /// <summary>
        /// Traces: "&lt;=" of Qty 3 against the string "3" is true; the three-argument "&lt;" tests
        /// 1 &lt; Qty &lt; 3, which is false for 3; a null Customer is not &gt; 0; the planned
        /// DateTime is below a date string of the next day.
        /// </summary>
        [Theory]
        [InlineData("{\"and\":[{\"==\":[{\"var\":\"State\"},\"Released\"]},{\">\":[{\"var\":\"Qty\"},2]}]}", true)]
        [InlineData("{\"or\":[{\"!\":{\"var\":\"State\"}},{\"<=\":[{\"var\":\"Qty\"},\"3\"]}]}", true)]
        [InlineData("{\"in\":[{\"var\":\"State\"},[\"Planned\",\"Released\"]]}", true)]
        [InlineData("{\"==\":[{\"var\":\"Customer\"},null]}", true)]
        [InlineData("{\">\":[{\"var\":\"Customer\"},0]}", false)]
        [InlineData("{\"<\":[{\"var\":\"Planned\"},\"2024-03-02\"]}", true)]
        [InlineData("{\"<\":[1,{\"var\":\"Qty\"},3]}", false)]
        public void ConditionsEvaluateAgainstTheValues(string rule, bool expected)
        {
            Assert.Equal(expected, _runner.RunCheck(Rule(rule), WorkOrder(), false));
        }

        /// <summary>
        /// Traces: 3 * 2.5 = 7.5 as a double; 3 - 1 = 2 as a long, since Assert.Equal on objects
        /// would not match an int 2; the if chain fails Qty &lt; 2, passes Qty &lt; 5 and gives
        /// "mid"; var falls back to "none" because Customer is null.
        /// </summary>
        [Theory]
        [InlineData("{\"*\":[{\"var\":\"Qty\"},{\"var\":\"Price\"}]}", 7.5)]
        [InlineData("{\"-\":[{\"var\":\"Qty\"},1]}", 2L)]
        [InlineData("{\"cat\":[\"WO-\",{\"var\":\"Qty\"}]}", "WO-3")]
        [InlineData("{\"if\":[{\"<\":[{\"var\":\"Qty\"},2]},\"low\",{\"<\":[{\"var\":\"Qty\"},5]},\"mid\",\"high\"]}", "mid")]
        [InlineData("{\"var\":[\"Customer\",\"none\"]}", "none")]
        public void ValuesAreComputed(string rule, object expected)
        {
            Assert.Equal(expected, _runner.Run(Rule(rule), WorkOrder()));
        }

        [Fact]
        public void AFailingRuleChecksFalseAndAMissingRuleGivesTheDefault()
        {
            // An unknown operation checks false even though the default passed is true, and so
            // does a rule run without values; only a missing rule gives the default. Run throws on
            // an unknown operation where RunCheck returns false.
            Assert.False(_runner.RunCheck(Rule("{\"Unknown.Method\":[1]}"), WorkOrder(), true));
            Assert.False(_runner.RunCheck(Rule("{\"==\":[{\"var\":\"Qty\"},3]}"), null, true));
            Assert.True(_runner.RunCheck(null, WorkOrder(), true));
            Assert.Throws<ExpressionException>(() => _runner.Run(Rule("{\"nope\":[1]}"), WorkOrder()));
        }

        [Fact]
        public void StringsInterpolateAttributesAndExpressions()
        {
            // ${...} inserts an attribute and #{...} evaluates an expression: the State, then 3 *
            // 2.5 = 7.5, then the ternary gives "go".
            var text = _runner.InterpolateString("${State}: #{Qty * Price} (#{State == 'Released' ? 'go' : 'wait'})", WorkOrder(), false);

            Assert.Equal("Released: 7.5 (go)", text);
            Assert.Equal("plain", _runner.InterpolateString("plain", WorkOrder()));
            // An expression that doesn't parse becomes ##INVALID##, and the text around it is
            // kept.
            Assert.Equal("x ##INVALID## y", _runner.InterpolateString("x #{Qty +} y", WorkOrder(), false));
        }

        /// <summary>
        /// Values for expressions and interpolated strings, read by name.
        /// </summary>
        internal sealed class Values : Dictionary<string, object>, IExpressionValueProvider, IStringExpressionValueProvider
        {
            /// <summary>
            /// Always reports that no method was found.
            /// </summary>
            public bool TryCallMethod(string methodName, object[] args, out object result)
            {
                result = null;
                return false;
            }

            /// <summary>
            /// Stores the value under the name, replacing any earlier value, and reports success.
            /// </summary>
            public bool Assign(string name, object value)
            {
                this[name] = value;
                return true;
            }

            /// <summary>
            /// A name held with a null value still counts as found; the invariant culture makes 2.5
            /// read "2.5" on any machine.
            /// </summary>
            public bool TryGetFormattedValue(string propertyName, out string value)
            {
                var found = TryGetValue(propertyName, out var raw);
                value = Convert.ToString(raw, System.Globalization.CultureInfo.InvariantCulture);
                return found;
            }
        }
    }
}
