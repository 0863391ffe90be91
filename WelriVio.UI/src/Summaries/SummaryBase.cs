using WelriVio.UI.Observables;
using System;
using System.Linq.Expressions;

namespace WelriVio.UI.Summaries
{
    /// <summary>
    /// This class forms the base class for all summary objects used in UMA.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class SummaryBase<T> : ObservableBase where T : SummaryBase<T>
    {
        /// <summary>
        /// Gets the path of the property referenced by the expression.
        /// </summary>
        /// <param name="propertyExpression"></param>
        /// <returns></returns>
        protected static string Path<P>(Expression<Func<T, P>> propertyExpression)
        {
            // Checked here so the exception names this method's parameter before the call reaches
            // ObservableUtils.
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            // The expression is typed on T, so the path is taken against the derived summary
            // class.
            return ObservableUtils.Path<T, P>(propertyExpression);
        }
    }
}
