/*
 * Packs the four values that identify a task's expenses into a data-contract serializable
 * navigation parameter; all setters are private, so FromObject is the only way to fill them.
 */
using WelriVio.UI;
using System.Runtime.Serialization;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class TaskExpensesNavParam : NavigationParameter<TaskExpensesNavParam>
    {
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }

        [DataMember]
        public long ExecutionInstanceSeq { get; private set; }

        [DataMember]
        public long TaskSeq { get; private set; }

        [DataMember]
        public long TransactionId { get; private set; }

        /// <summary>
        /// The parameter order differs from the property order: execution instance comes first and
        /// mobile work order third.
        /// </summary>
        public static TaskExpensesNavParam FromObject(long executionInstanceSeq, long taskSeq, long mobileWorkOrderSeq, long transactionId)
        {
            return new TaskExpensesNavParam()
            {
                ExecutionInstanceSeq = executionInstanceSeq,
                TransactionId = transactionId,
                TaskSeq = taskSeq,
                MobileWorkOrderSeq = mobileWorkOrderSeq
            };
        }
    }
}
