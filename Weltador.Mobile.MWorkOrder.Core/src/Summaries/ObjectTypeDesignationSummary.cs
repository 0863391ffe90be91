/*
 * Declares an abstract summary base with no members, which only subclasses can construct.
 */
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    public abstract class ObjectTypeDesignationSummary : SummaryBase<ObjectTypeDesignationSummary>
    {
        protected ObjectTypeDesignationSummary()
        {
        }
    }
}
