using System.Linq;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
    /// <summary>
    /// The state of a visit chain: the visits of one resource activity that are worked one after
    /// the other, in visit id order.
    /// </summary>
    public static class WorkExecutionIts
    {
        public static readonly JtExecutionInstanceStates? Completed = JtExecutionInstanceStates.Completed;

        /// <summary>
        /// Completed when every earlier visit of the resource activity is completed (or there is
        /// none); otherwise the state of the first earlier visit that is not.
        /// </summary>
        public static JtExecutionInstanceStates? IsSatisfyingVisitChain(AppsDataContext ctx, double resourceActivitySeq, long visitId)
        {
            var open = ctx.JtExecutionInstances
                .Where(x => x.ResourceActivitySeq == resourceActivitySeq && x.VisitId < visitId)
                .OrderBy(x => x.VisitId)
                .ToArray()
                .FirstOrDefault(x => x.Objstate != JtExecutionInstanceStates.Completed);
            return open == null ? Completed : open.Objstate;
        }
    }
}
