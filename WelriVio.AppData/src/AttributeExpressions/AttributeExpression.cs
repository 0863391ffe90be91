using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Metadata;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WelriVio.AppData.AttributeExpressions
{
   /// <summary>
   /// Helper class to instantiate search expressions.
   /// </summary>
   /// <remarks>
   /// Each expression itself is immutable.
   /// </remarks>
   public abstract class AttributeExpression
   {
      /// <summary>
      /// Expression type
      /// </summary>
      public abstract AttributeExpressionType Type { get; }

      /// <summary>
      /// Returns true if the data record matches the expression
      /// </summary>
      /// <param name="dataSource">Data source defining the entity and the field conversion</param>
      /// <param name="record">Data record</param>
      /// <exception cref="ArgumentNullException"><paramref name="dataSource"/> or <paramref name="record"/> is <see langword="null"/></exception>
      internal abstract bool Match(EntityDataSource dataSource, EntityRecord record);

      /// <summary>
      /// Create the expression converted for DB queries
      /// </summary>
      internal abstract Expression ToExpression(EntityDataSource dataSource);

      /// <summary>
      /// Create a comparison expression
      /// </summary>
      /// <param name="attributeName">Attribute name</param>
      /// <param name="comparison">Compare operator: "Equals", "NotEquals", "GreaterThanOrEqual", "LessThanOrEqual", "GreaterThan", "LessThan"</param>
      /// <param name="value">Value to be compared</param>
      public static AttributeCompareExpression Compare(string attributeName, AttributeCompareOperator comparison, object value)
      {
         return new AttributeCompareExpression(attributeName, comparison, value);
      }

      /// <summary>
      /// Create the SQL like expression
      /// </summary>
      /// <param name="attributeName">Attribute name</param>
      /// <param name="value">Value to be used; use % as a multi-char wildcard</param>
      /// <exception cref="ArgumentNullException"><paramref name="attributeName"/> or <paramref name="value"/> is <see langword="null"/></exception>
      public static AttributeLikeExpression Like(string attributeName, string value)
      {
         return new AttributeLikeExpression(attributeName, value);
      }

      /// <summary>
      /// Create an 'OR' logical expression
      /// </summary>
      /// <param name="left">Left expression</param>
      /// <param name="right">Right expression</param>
      /// <exception cref="ArgumentNullException"><paramref name="left"/> or <paramref name="right"/> is <see langword="null"/></exception>
      public static AttributeLogicalExpression Or(AttributeExpression left, AttributeExpression right)
      {
         return new AttributeLogicalExpression(left, AttributeLogicalOperator.Or, right);
      }

      /// <summary>
      /// Create an 'AND' logical expression
      /// </summary>
      /// <param name="left">Left expression</param>
      /// <param name="right">Right expression</param>
      /// <exception cref="ArgumentNullException"><paramref name="left"/> or <paramref name="right"/> is <see langword="null"/></exception>
      public static AttributeLogicalExpression And(AttributeExpression left, AttributeExpression right)
      {
         return new AttributeLogicalExpression(left, AttributeLogicalOperator.And, right);
      }

      /// <summary>
      /// Create an expression from an <see cref="ObjPrimaryKey"/>
      /// </summary>
      /// <param name="objPrimaryKey">The primary key with attribute values</param>
      /// <returns>The expression</returns>
      public static AttributeExpression FromObjPrimaryKey(ObjPrimaryKey objPrimaryKey)
      {
         // Stays null when the key has no values, so an empty key yields a null expression rather
         // than a match-all filter.
         AttributeExpression expr = null;
         foreach (var pair in objPrimaryKey.Values)
         {
            var next = Compare(pair.Item1.PropertyName, AttributeCompareOperator.Equals, pair.Item2);
            // Key parts are folded left with AND, so a key (A=1, B=2) becomes ((A == 1) AND (B ==
            // 2)); every part must match.
            expr = expr == null ? next : AttributeExpression.And(expr, next);
         }

         return expr;
      }

      /// <summary>
      /// Create an expression from an collection of <see cref="ObjPrimaryKey"/>
      /// </summary>
      /// <param name="objPrimaryKeys">The primary key with attribute values</param>
      /// <returns>The expression</returns>
      public static AttributeExpression FromObjPrimaryKeys(IEnumerable<ObjPrimaryKey> objPrimaryKeys)
      {
         // Stays null for an empty sequence, and callers get null rather than a filter that
         // matches nothing.
         AttributeExpression expr = null;
         foreach (var objPrimaryKey in objPrimaryKeys)
         {
            var next = AttributeExpression.FromObjPrimaryKey(objPrimaryKey);
            // Keys are folded left with OR, so three keys give ((k1 OR k2) OR k3); a record
            // matches if it equals any one key.
            expr = expr == null ? next : AttributeExpression.Or(expr, next);
         }

         return expr;
      }

      /// <summary>
      /// Create an expression from a JSON logic expression
      /// </summary>
      /// <param name="json">The JSON docuemnt</param>
      /// <param name="valueProvider">The value provider</param>
      /// <returns>The expression</returns>
      public static AttributeExpression FromJsonLogic(JToken json, IExpressionValueProvider valueProvider)
      {
         // A missing document or value provider yields a null expression rather than an exception.
         if (json == null || valueProvider == null)
         {
            return null;
         }

         var converter = new JsonLogic(valueProvider);
         return converter.ConvertExpression(json);
      }

      private class JsonLogic
      {
         private IExpressionValueProvider _valueProvider;

         public JsonLogic(IExpressionValueProvider valueProvider)
         {
            _valueProvider = valueProvider;
         }

         public AttributeExpression ConvertExpression(JToken jToken)
         {
            // Only a JSON object can name an operation; arrays or primitives at this level convert
            // to null.
            if (jToken.Type != JTokenType.Object)
            {
               // we should not have any other than JSON object at this point
               return null;
            }
            var jObj = (JObject)jToken;
            return ConvertJsonOperation(jObj);
         }

         private AttributeExpression ConvertJsonOperation(JObject json)
         {
            if (json != null)
            {
               // account for AndAlso or OrElse
               var operation = json.Properties().FirstOrDefault();
               if (operation != null)
               {
                  // For compare operators this value is cast to an array of exactly two operands;
                  // logical operators take an array of two or more.
                  var operationArray = json[operation.Name];

                  if (_compareOperations.TryGetValue(operation.Name, out var compOperator))
                  {
                     return ConvertCompare(compOperator, operationArray);
                  }
                  if (_logicalOperations.TryGetValue(operation.Name, out var logicOperator))
                  {
                     return ConvertLogic(logicOperator, operationArray);
                  }
               }
            }

            // Unknown operator names also end here and return null, which makes an enclosing
            // And/Or throw ArgumentNullException.
            return null;
         }

         private AttributeExpression ConvertCompare(AttributeCompareOperator op, JToken json)
         {
            // Expects the form [{"attributeName": name}, value]; other shapes fail with a cast,
            // index or NotSupportedException.
            var jArray = (JArray)json;
            var attributeName = GetAttributeName((JObject)jArray[0]);

            object right = null;
            // An object as the right operand must be a {"var": name} lookup; any other token is
            // taken as a literal value.
            if (jArray[1].Type == JTokenType.Object)
            {
               right = GetVarValue((JObject)jArray[1]);
            }
            else
            {
               right = jArray[1].ToObject<object>();
            }

            return AttributeExpression.Compare(attributeName, op, right);
         }

         private string GetAttributeName(JObject json)
         {
            var varProperty = json.Properties().FirstOrDefault();
            // The left operand must name the attribute through an "attributeName" property; no
            // other form is accepted.
            if (varProperty?.Name == "attributeName")
            {
               return varProperty.Value.ToString();
            }
            else
            {
               throw new NotSupportedException($"JsonLogic operator '{varProperty?.Name}' is not supported.");
            }
         }

         private object GetVarValue(JObject json)
         {
            var varProperty = json.Properties().FirstOrDefault();
            if (varProperty?.Name == "var")
            {
               var varName = json[varProperty.Name];
               // The result of TryGetValue is ignored, so an unknown variable compares against the
               // value left in the out parameter.
               _valueProvider.TryGetValue(varName.ToString(), out var value);
               return value;
            }
            else
            {
               throw new NotSupportedException($"JsonLogic operator '{varProperty?.Name}' is not supported.");
            }
         }

         private AttributeExpression ConvertLogic(AttributeLogicalOperator op, JToken json)
         {
            var jArray = (JArray)json;
            // Operands are converted and folded left; an operand that converts to null makes
            // And/Or throw.
            var confLeft = ConvertJsonOperation((JObject)jArray[0]);
            for (int i = 1; i < jArray.Count; i++)
            {
               var confRight = ConvertJsonOperation((JObject)jArray[i]);
               if (op == AttributeLogicalOperator.And)
               {
                  confLeft = AttributeExpression.And(confLeft, confRight);
               }
               else
               {
                  confLeft = AttributeExpression.Or(confLeft, confRight);
               }
            }
            return confLeft;
         }

         /// <summary>
         /// Keys follow JsonLogic operator spelling and are matched case-sensitively by the default
         /// comparer.
         /// </summary>
         private static readonly Dictionary<string, AttributeCompareOperator> _compareOperations = new Dictionary<string, AttributeCompareOperator>()
         {
            { "==", AttributeCompareOperator.Equals },
            { "!=", AttributeCompareOperator.NotEquals },
            { ">", AttributeCompareOperator.GreaterThan },
            { ">=", AttributeCompareOperator.GreaterThanOrEqual },
            { "<", AttributeCompareOperator.LessThan },
            { "<=", AttributeCompareOperator.LessThanOrEqual },
         };

         /// <summary>
         /// Only lowercase "and" and "or" are recognised; other casings fall through to null.
         /// </summary>
         private static readonly Dictionary<string, AttributeLogicalOperator> _logicalOperations = new Dictionary<string, AttributeLogicalOperator>()
         {
            { "or", AttributeLogicalOperator.Or },
            { "and", AttributeLogicalOperator.And },
         };
      }
   }
}
