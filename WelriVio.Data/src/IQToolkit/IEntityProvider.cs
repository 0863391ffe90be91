/*
 * Query provider that decides whether an expression can be evaluated locally or passed as a
 * parameter.
 */
using System.Linq;
using System.Linq.Expressions;

namespace IQToolkit
{
   public interface IEntityProvider : IQueryProvider
   {
	  bool CanBeEvaluatedLocally(Expression expression);
	  bool CanBeParameter(Expression expression);
   }
}
