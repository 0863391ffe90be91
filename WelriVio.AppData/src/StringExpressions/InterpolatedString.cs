/*
 * Parses a text template that mixes literal text with ${attribute} and #{expression} markers into
 * a list of parts once, then renders that list many times against a value provider. The
 * constructor cuts the text into parts through mutual recursion between AddParts and the two
 * marker helpers. An expression marker is parsed and compiled into a delegate at construction, or
 * turned into an attribute part when it is only a variable access. GetString joins the rendered
 * text of each part: attributes are looked up by name, formatted when localize is set, and quoted
 * for URLs when non-positive or non-numeric. ToString rebuilds marker text from the parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Utility;

namespace WelriVio.AppData.StringExpressions
{
    public sealed class InterpolatedString
    {
        const string AttributeStart = "${";
        const string AttributeEnd = "}";
        const string ExtressionStart = "#{";
        const string ExtressionEnd = "}";
        const string URLFilterAttribute = "'";

        readonly ILogger _logger;
        /// <summary>
        /// True when rendering needs no value provider, meaning there are no parts (empty or null
        /// source text) or a single literal part.
        /// </summary>
        public bool IsBasicString
        {
            get
            {
                return (_parts.Count == 0 || (_parts.Count == 1 && _parts[0].String != null));
            }
        }

        public InterpolatedString(ILogger logger, string str) : this(logger, str, null) { }

        private readonly List<InterpolatedStringPart> _parts = new List<InterpolatedStringPart>();
        public InterpolatedString(ILogger logger, string str, Func<Expression, Expression> mutator)
        {
            if (!string.IsNullOrEmpty(str))
            {
                AddParts(str, 0, mutator);
            }
            _logger = logger;
        }

        /// <summary>
        /// Cuts one piece starting at start and recurses on the rest, so each part adds one level
        /// of recursion. For example, "a${b}c" gives the literal "a", then the attribute "b", then
        /// the literal "c". Text before the nearest marker of either kind becomes a literal. With
        /// no marker left, the rest becomes a literal unless it is empty.
        /// </summary>
        void AddParts(string str, int start, Func<Expression, Expression> mutator)
        {
            int nextAttributeStart = str.IndexOf(AttributeStart, start);
            if (nextAttributeStart == start)
            {
                AddAttributePart(str, nextAttributeStart + AttributeStart.Length, mutator);
                return;
            }
            int nextExtressionStart = str.IndexOf(ExtressionStart, start);
            if (nextExtressionStart == start)
            {
                AddExpressionPart(str, nextExtressionStart + ExtressionStart.Length, mutator);
                return;
            }


            // Basic String
            int nextStringEnd = -1;
            if (nextAttributeStart >= 0)
            {
                nextStringEnd = nextAttributeStart;
            }
            // The earlier of the two markers ends the literal.
            if (nextExtressionStart >= 0)
            {
                if (nextExtressionStart < nextStringEnd || nextStringEnd == -1)
                {
                    nextStringEnd = nextExtressionStart;
                }
            }

            if (nextStringEnd >= 0)
            {
                InterpolatedStringPart part = InterpolatedStringPart.FromString(str.Substring(start, nextStringEnd - start));
                _parts.Add(part);
                AddParts(str, nextStringEnd, mutator);
                return;
            }

            string remainingStr = str.Substring(start);
            if (remainingStr.Length > 0)
            {
                InterpolatedStringPart part = InterpolatedStringPart.FromString(remainingStr);
                _parts.Add(part);
            }
        }

        /// <summary>
        /// start points just past "${", and the attribute name runs to the next "}", so "${}" gives
        /// an empty name. Without a closing brace, the marker and all remaining text are kept as
        /// one literal and parsing stops.
        /// </summary>
        void AddAttributePart(string str, int start, Func<Expression, Expression> mutator)
        {
            int nextStringEnd = str.IndexOf(AttributeEnd, start);
            if (nextStringEnd > 0)
            {
                InterpolatedStringPart part = InterpolatedStringPart.FromAttribute(str.Substring(start, nextStringEnd - start));
                _parts.Add(part);
                AddParts(str, nextStringEnd + AttributeEnd.Length, mutator);
                return;
            }

            // No end tag, just add as string
            InterpolatedStringPart notPart = InterpolatedStringPart.FromString(AttributeStart + str.Substring(start));
            _parts.Add(notPart);
        }

        /// <summary>
        /// The expression text also ends at the first "}", so it cannot contain a "}" of its own. A
        /// missing closing brace keeps the rest as a literal, as for attributes.
        /// </summary>
        void AddExpressionPart(string str, int start, Func<Expression, Expression> mutator)
        {
            int nextStringEnd = str.IndexOf(ExtressionEnd, start);
            if (nextStringEnd > 0)
            {
                InterpolatedStringPart part = InterpolatedStringPart.FromExpression(_logger, str.Substring(start, nextStringEnd - start), mutator);
                _parts.Add(part);
                AddParts(str, nextStringEnd + ExtressionEnd.Length, mutator);
                return;
            }

            // No end tag, just add as string
            InterpolatedStringPart notPart = InterpolatedStringPart.FromString(ExtressionStart + str.Substring(start));
            _parts.Add(notPart);
        }

        /// <summary>
        /// A single literal is returned without touching valueProvider. A null provider is replaced
        /// by one that has no values, so attributes render empty and expressions see no values.
        /// </summary>
        public string GetString(
            IStringExpressionValueProvider valueProvider,
            bool localize,
            bool isUrl = false)
        {
            if (_parts.Count == 1 && _parts[0].String != null)
            {
                return _parts[0].String;
            }

            valueProvider = valueProvider ?? EmptyStringExpressionValueProvider.Instance;

            StringBuilder builder = new StringBuilder();
            foreach (InterpolatedStringPart part in _parts)
            {
                builder.Append(part.GetString(_logger, valueProvider, localize, isUrl));
            }

            return builder.ToString();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            foreach (InterpolatedStringPart part in _parts)
            {
                builder.Append(part.ToString());
            }
            return builder.ToString();
        }

        /// <summary>
        /// Value provider that reports every lookup as missing.
        /// </summary>
        sealed class EmptyStringExpressionValueProvider : IStringExpressionValueProvider
        {
            public static IStringExpressionValueProvider Instance { get; } = new EmptyStringExpressionValueProvider();

            #region IStringExpressionValueProvider

            public bool TryGetFormattedValue(string propertyName, out string value)
            {
                value = null;
                return false;
            }

            public bool TryGetValue(string propertyName, out object value)
            {
                value = null;
                return false;
            }

            #endregion
        }

        /// <summary>
        /// String, Attribute and ExpressionMethod are checked in that order when rendering, and
        /// only one of them is set by the factories. Expression keeps the rewritten tree only for
        /// ToString.
        /// </summary>
        class InterpolatedStringPart
        {
            public string String { get; private set; }
            public string Attribute { get; private set; }
            public Expression Expression { get; private set; }
            public Func<IStringExpressionValueProvider, object> ExpressionMethod { get; private set; }

            public static InterpolatedStringPart FromString(string str)
            {
                return new InterpolatedStringPart { String = str };
            }

            public static InterpolatedStringPart FromAttribute(string str)
            {
                return new InterpolatedStringPart { Attribute = str };
            }

            /// <summary>
            /// Parses the text, then applies StringMethodReplacer and the optional mutator. A bare
            /// variable access becomes an attribute part, so it gets the same formatting and URL
            /// quoting as ${...}. Otherwise the tree is rewritten to read values from a
            /// ValueProvider parameter, boxed to object, passed through DisallowVarChecker and
            /// DisallowMethodChecker, and compiled once. Any exception along the way is logged if a
            /// logger is given, and the part then renders the literal "##INVALID##".
            /// </summary>
            public static InterpolatedStringPart FromExpression(
                ILogger logger,
                string str,
                Func<Expression, Expression> mutator)
            {
                try
                {
                    Expression expression = WeltadorExpression.FromString(str);
                    InterpolatedStringPart part = new InterpolatedStringPart();

                    expression = StringMethodReplacer.Rewrite(expression);

                    if(mutator != null)
                    {
                        expression = mutator(expression);
                    }

                    if (expression is VarAccessExpression varExpression)
                    {
                        part.Attribute = varExpression.PropertyPath;
                    }
                    else
                    {
                        part.Expression = expression;
                        ParameterExpression parameter = Expression.Parameter(typeof(IStringExpressionValueProvider), "ValueProvider");
                        expression = StringValueProviderReplacer.Rewrite(expression, parameter);
                        expression = Expression.Convert(expression, typeof(object));
                        DisallowVarChecker.Check(expression);
                        DisallowMethodChecker.Check(expression);
                        part.ExpressionMethod = Expression.Lambda<Func<IStringExpressionValueProvider, object>>(expression, parameter).Compile();
                    }

                    return part;
                }
                catch (Exception ex)
                {
                    logger?.HandleException(ExceptionType.HANDLE_AND_CONTINUE, ex);
                    return new InterpolatedStringPart { String = "##INVALID##" };
                }
            }

            /// <summary>
            /// Attribute parts use the formatted text when localize is set, and otherwise the raw
            /// value turned into a string. A value the provider does not have renders as an empty
            /// string.
            /// </summary>
            public string GetString(ILogger logger, IStringExpressionValueProvider valueProvider, bool localize, bool isUrl)
            {
                if (String != null)
                {
                    return String;
                }

                if (Attribute != null)
                {
                    double value = 0;
                    string textValue;
                    if (localize)
                    {
                        if (valueProvider.TryGetFormattedValue(Attribute, out textValue))
                        {
                            if (isUrl)
                            {
                                try
                                {
                                    value = Convert.ToDouble(textValue);
                                }
                                catch { }
                                if (value > 0)
                                {
                                    return textValue;
                                }
                                else
                                {
                                    return string.Format("{0}{1}{2}", URLFilterAttribute, textValue, URLFilterAttribute);
                                }
                            }
                            return textValue;
                        }
                    }
                    else
                    {
                        if (valueProvider.TryGetValue(Attribute, out object attributeValue))
                        {
                            if (isUrl)
                            {
                                try
                                {
                                    value = ObjectConverter.ToDouble(attributeValue);
                                }
                                catch { }
                                if (value > 0)
                                {
                                    return ObjectConverter.ToString(attributeValue);
                                }
                                else
                                {
                                    return string.Format("{0}{1}{2}", URLFilterAttribute, ObjectConverter.ToString(attributeValue), URLFilterAttribute);
                                }
                            }
                            return ObjectConverter.ToString(attributeValue);
                        }
                    }
                    return string.Empty;
                }

                if (ExpressionMethod != null)
                {
                    object result = null;
                    string strResult;
                    try
                    {
                        result = ExpressionMethod(valueProvider);
                        // A DynamicValue result is unwrapped, so its inner value is what gets
                        // formatted.
                        if (result is DynamicValue)
                        {
                            DynamicValue dynamicValue = (DynamicValue)result;
                            result = dynamicValue.Value;
                        }
                        if (localize)
                        {
                            strResult = AttributeFormatter.FormatValue(result);
                        }
                        else
                        {
                            strResult = ObjectConverter.ToString(result);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Evaluation errors are logged and render "##INVALID##" on each call,
                        // without stopping the rest of the string.
                        logger?.HandleException(ExceptionType.HANDLE_AND_CONTINUE, ex);
                        strResult = "##INVALID##";
                    }
                    return strResult;
                }

                return string.Empty;
            }

            /// <summary>
            /// Rebuilds marker syntax. An expression is written from its rewritten tree, and a
            /// variable-access expression comes back as ${...}, so the result may differ from the
            /// source text.
            /// </summary>
            public override string ToString()
            {
                if (String != null)
                {
                    return String;
                }
                if (Attribute != null)
                {
                    return AttributeStart + Attribute + InterpolatedString.AttributeEnd;
                }
                if (Expression != null)
                {
                    return ExtressionStart + Expression?.ToString() + InterpolatedString.ExtressionEnd;
                }

                return string.Empty;
            }
        }
    }
}
