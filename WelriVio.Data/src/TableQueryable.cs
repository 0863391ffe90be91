/*
 * Adds query operators for table queries: a streaming marker the provider executes, client-driven
 * paging in fixed batches, and a multi-word text search filter. ToStream wraps the query
 * expression in a call to the internal pass-through overload, whose MethodInfo is captured once
 * when the type is initialized, and hands that call to the provider's Execute. ToBatch issues
 * repeated Skip/Take queries of 500 rows each. WhereSearch builds one predicate from several
 * string property selectors and applies it with Where.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IQToolkit.Data.Common;

namespace WelriVio.Data
{
   public static class TableQueryable
   {
	  /// <summary>
	  /// Generic definition of the IEnumerable ToStream overload, read from the call inside a
	  /// lambda that is never run. The cast to IEnumerable&lt;int&gt; selects that overload over
	  /// the IQueryable one.
	  /// </summary>
	  internal static readonly MethodInfo ToStreamEnumerable = GetMethodInfoOf((Expression<Func<IEnumerable<int>>>)( () => ToStream<int>((IEnumerable<int>)null) )).GetGenericMethodDefinition();

	  [Obsolete("Use ToBatch instead")]
	  public static IEnumerable<TSource> ToStream<TSource>(this IQueryable<TSource> source)
	  {
		 if (source == null)
		 {
			throw new ArgumentNullException("source");
		 }
		 // Picks the IEnumerable overload, closed over TSource; the provider receives a call to
		 // that method wrapped around the query expression.
		 var methodInfo = ToStreamEnumerable.MakeGenericMethod(typeof(TSource));
		 var expression = Expression.Call(null, methodInfo, new Expression[1]
		 {
			source.Expression
		 });
		 return source.Provider.Execute<IEnumerable<TSource>>(expression);
	  }

	  /// <summary>
	  /// Returns source unchanged. This is the method ToStream places in the expression tree.
	  /// </summary>
	  internal static IEnumerable<TSource> ToStream<TSource>(this IEnumerable<TSource> source)
	  {
		 if (source == null)
		 {
			throw new ArgumentNullException("source");
		 }

		 return source;
	  }

	  public static IEnumerable<TSource> ToBatch<TSource>(this IQueryable<TSource> source)
	  {
		 if (source == null)
		 {
			throw new ArgumentNullException("source");
		 }

		 const int batchSize = 500;
		 int skipCount       = 0;
		 do
		 {
			// Page n skips n*500 rows. For example, 1200 rows give pages of 500, 500 and 200, then
			// a fourth query at skip 1500 returns nothing and ends the loop. Because this is an
			// iterator, the null check and each query run only as enumeration proceeds.
			TSource[] result = source.Skip(skipCount++ * batchSize).Take(batchSize).ToArray();
			if (result.Length == 0)
			   yield break;

			foreach (TSource item in result)
			   yield return item;
		 }
		 while (true);

	  }

	  private static MethodInfo GetMethodInfoOf<T>(Expression<Func<T>> expression)
	  {
		 // Throws InvalidCastException unless the lambda body is a method call.
		 return ((MethodCallExpression)expression.Body).Method;
	  }

	  public static IQueryable<T> WhereSearch<T>(this IQueryable<T> queryable, string searchTerm, params Expression<Func<T, string>>[] propertyExpressions)
	  {
		 if (string.IsNullOrEmpty(searchTerm))
		 {
			return queryable;
		 }
		 // Removing empty entries keeps runs of spaces from producing empty terms. A string of
		 // only spaces yields no terms, so the query is returned unchanged.
		 string[]            terms     = searchTerm.Split(new char[1]
		 {
			' '
		 }, StringSplitOptions.RemoveEmptyEntries);
		 ParameterExpression parameter = Expression.Parameter(typeof(T));
		 MethodInfo          method    = typeof(string).GetRuntimeMethod("Contains", new Type[1]
		 {
			typeof(string)
		 });
		 Expression          expression = null;
		 foreach (string term in terms)
		 {
			Expression filter    = null;
			Expression searchExp = Expression.Constant(term);
			foreach (Expression<Func<T, string>> propertyExpression in propertyExpressions)
			{
			   // Rebinds each selector's own parameter to the shared one so that all bodies can
			   // sit inside a single lambda.
			   var item = Expression.Call(DbExpressionReplacer.Replace(propertyExpression.Body, Enumerable.Single<ParameterExpression>(propertyExpression.Parameters), parameter), method, new Expression[1]
			   {
                 searchExp
               });
			   if (filter == null)
				  filter = item;
			   else
				  filter = Expression.OrElse(filter, item);
			}
			if (filter != null)
			{
			   // Terms are ANDed, and properties are ORed within a term. For example, "foo bar"
			   // over Name and City gives (Name.Contains("foo") || City.Contains("foo")) &&
			   // (Name.Contains("bar") || City.Contains("bar")).
			   expression = expression == null ? filter : Expression.AndAlso(expression, filter);
			}
		 }
		 // Reached when there are no property selectors or no terms.
		 if (expression == null)
		 {
			return queryable;
		 }
		 Expression<Func<T, bool>> predicate = Expression.Lambda<Func<T, bool>>(expression, new ParameterExpression[1]
		 {
			parameter
		 });
		 return queryable.Where(predicate);
	  }
   }
}
