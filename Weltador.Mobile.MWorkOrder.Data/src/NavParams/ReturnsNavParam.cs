/*
 * Identifies a material return line of a work order, addressed either by work order number or by
 * mobile work order sequence together with the line number; the two FromObject overloads differ in
 * which of these keys they fill.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class ReturnsNavParam : NavigationParameter<ReturnsNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long LineNo { get; private set; }

        public ReturnsNavParam()
        {
        }

        /// <summary>
        /// MobileWorkOrderSeq stays 0 in this overload.
        /// </summary>
        public static ReturnsNavParam FromObject(long woNo, long lineNo)
        {
            return new ReturnsNavParam()
            {
                WoNo = woNo,
                LineNo = lineNo
            };
        }
        /// <summary>
        /// The work order number is optional here; null leaves WoNo at 0.
        /// </summary>
        public static ReturnsNavParam FromObject(long mobileWorkOrderSeq, long lineNo, long? woNo)
        {
            var obj = new ReturnsNavParam();
            obj.MobileWorkOrderSeq = mobileWorkOrderSeq;
            obj.LineNo = lineNo;
            if (woNo.HasValue)
            {
                obj.WoNo = woNo.Value;
            }
            return obj;
        }
    }
}
