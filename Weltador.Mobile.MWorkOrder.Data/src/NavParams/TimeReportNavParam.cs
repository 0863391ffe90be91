using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the TimeReport page
    /// </summary>
    [DataContract]
    public class TimeReportNavParam : NavigationParameter<TimeReportNavParam>
    {
        /// <summary>
        /// MobileWorkOrder
        /// </summary>
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }

        /// <summary>
        /// ClockingSeq
        /// </summary>
        [DataMember]
        public long ClockingSeq { get; private set; }

        /// <summary>
        /// Creates an instance of <see cref="TimeReportNavParam"/>.
        /// </summary>
        public TimeReportNavParam()
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="TimeReportNavParam"/>.
        /// </summary>
        /// <param name="mobileWorkOrderSeq">MobileWorkOrderSeq</param>
        /// <param name="clockingSeq">ClockingSeq</param>
        /// <returns>TimeReportNavParam</returns>
        public static TimeReportNavParam FromObject(long mobileWorkOrderSeq, long clockingSeq)
        {
            // Zero is stored like any other sequence; nothing here marks it as unset.
            return new TimeReportNavParam { MobileWorkOrderSeq = mobileWorkOrderSeq, ClockingSeq = clockingSeq };
        }
    }
}
