/*
 * Joins two child expressions with And or Or. ToExpression and Match both recurse into Left and
 * Right, so the chains built by the And and Or factory methods nest to any depth. Null children
 * are rejected in the constructor, which is why a null operand passed to And or Or throws.
 */
using WelriVio.AppData.Expressions;
using System;
using System.Linq.Expressions;

namespace WelriVio.AppData.AttributeExpressions
{
   /// <summary>
   /// An expression that combines two expressions using either
   /// 'or' or 'and' operator.
   /// </summary>
   public sealed class AttributeLogicalExpression : AttributeExpression
   {
      public override AttributeExpressionType Type => AttributeExpressionType.Logical;

      /// <summary>
      /// Left expression
      /// </summary>
      public AttributeExpression Left { get; }

      /// <summary>
      /// Operator
      /// </summary>
      public AttributeLogicalOperator Operator { get; }

      /// <summary>
      /// Right expression
      /// </summary>
      public AttributeExpression Right { get; }

      internal AttributeLogicalExpression(AttributeExpression left, AttributeLogicalOperator op, AttributeExpression right)
      {
         if (left == null)
            throw new ArgumentNullException(nameof(left));

         if (right == null)
            throw new ArgumentNullException(nameof(right));

         Left = left;
         Operator = op;
         Right = right;
      }

      internal override Expression ToExpression(EntityDataSource dataSource)
      {
         // Both sides are translated before the operator is chosen; Expression.OrElse and AndAlso
         // throw unless both sides are boolean.
         Expression left = Left.ToExpression(dataSource);
         Expression right = Right.ToExpression(dataSource);
         if (Operator == AttributeLogicalOperator.Or)
         {
            return Expression.OrElse(left, right);
         }

         return Expression.AndAlso(left, right);
      }

      internal override bool Match(EntityDataSource dataSource, EntityRecord record)
      {
         if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
         if (record == null) throw new ArgumentNullException(nameof(record));

         if (Operator == AttributeLogicalOperator.Or)
         {
            // C# short-circuits here, so Right is not tested once Left alone decides the result.
            return Left.Match(dataSource, record) || Right.Match(dataSource, record);
         }
         else
         {
            return Left.Match(dataSource, record) && Right.Match(dataSource, record);
         }
      }

      public override string ToString()
      {
         // Parentheses show the nesting. Example: And(Like("x","a%"), Like("y","b")) prints "(x
         // LIKE 'a%' And y LIKE 'b')".
         return $"({Left} {Operator} {Right})";
      }
   }
}
