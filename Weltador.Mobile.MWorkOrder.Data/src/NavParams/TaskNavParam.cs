/*
 * Identifies a work task by work order number, mobile work order sequence and task sequence, and
 * can turn these into a WorkTaskKey with no execution instance.
 */
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class TaskNavParam : NavigationParameter<TaskNavParam>
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long TaskSeq { get; private set; }

        /// <summary>
        /// A new key is built on each read, with ExecutionInstanceSeq null, so under
        /// WorkTaskKey.Equals it matches only keys whose execution instance is also null.
        /// </summary>
        public WorkTaskKey SelectedWorkTaskKey
        {
            get
            {
                return new WorkTaskKey(WoNo, MobileWorkOrderSeq, TaskSeq, null);
            }
        }

        public TaskNavParam()
        {
        }

        /// <summary>
        /// A null work order number is stored as 0.
        /// </summary>
        public static TaskNavParam FromTask(long mobileWorkOrderSeq, long? woNo, long taskSeq)
        {
            return new TaskNavParam()
            {
                WoNo = woNo ?? 0,
                MobileWorkOrderSeq = mobileWorkOrderSeq,
                TaskSeq = taskSeq
            };
        }
    }
}
