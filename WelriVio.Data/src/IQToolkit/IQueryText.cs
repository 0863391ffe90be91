/*
 * Produces the query text for a given expression.
 */
using System.Linq.Expressions;

namespace IQToolkit
{
   /// <exclude/>
   interface IQueryText
	  {
	  string GetQueryText(Expression expression);
	}
}
