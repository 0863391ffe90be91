/*
 * Locates a picture by task, sequence number and optional task step. The factories build from raw
 * values, from a work task or from a WorkTaskKey, and FromWorkTask and FromTaskStep both reuse
 * FromSeq. Equality looks at TaskSeq, SeqNo and TaskStepSeq only.
 */
using WelriVio.UI;
using System.Runtime.Serialization;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class PictureNavParam : NavigationParameter<PictureNavParam>
    {
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long TaskSeq { get; private set; }
        /// <summary>
        /// Not nullable, so a null step passed to a factory becomes 0.
        /// </summary>
        [DataMember]
        public long TaskStepSeq { get; private set; }
        [DataMember]
        public long SeqNo { get; private set; }

        public PictureNavParam()
        {
        }

        public static PictureNavParam FromSeq(long taskSeq, long seqNo, long? taskStepSeq)
        {
            var obj = new PictureNavParam();
            obj.TaskSeq = taskSeq;
            if (taskStepSeq.HasValue)
            {
                obj.TaskStepSeq = taskStepSeq.Value;
            }
            obj.SeqNo = seqNo;
            return obj;
        }



        /// <summary>
        /// Builds on FromSeq and then adds MobileWorkOrderSeq, so wt must not be null.
        /// </summary>
        public static PictureNavParam FromWorkTask(Models.WorkTask wt, long seqNo, long? taskStepSeq)
        {
            var obj = PictureNavParam.FromSeq(wt.TaskSeq, seqNo, taskStepSeq);
            obj.MobileWorkOrderSeq = wt.MobileWorkOrderSeq;
            return obj;
        }

        /// <summary>
        /// Only TaskSeq is taken from the key; SeqNo and TaskStepSeq stay 0.
        /// </summary>
        public static PictureNavParam FromTask(WorkTaskKey wtKey)
        {
            return new PictureNavParam()
            {
                TaskSeq = wtKey.TaskSeq
            };
        }

        /// <summary>
        /// Takes only TaskSeq from the key, so MobileWorkOrderSeq stays 0.
        /// </summary>
        public static PictureNavParam FromTaskStep(WorkTaskKey wtKey, long seqNo, long? taskStepSeq)
        {
            return FromSeq(wtKey.TaskSeq, seqNo, taskStepSeq);
        }

        /// <summary>
        /// MobileWorkOrderSeq is not compared, so objects built with the same task, sequence and
        /// step are equal whether or not it was set. A null step and a step of 0 both store 0, so
        /// they compare equal too.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objectRevision = obj as PictureNavParam;
            if (objectRevision == null)
            {
                return false;
            }

            if (this.TaskSeq != objectRevision.TaskSeq)
            {
                return false;
            }
            if (this.SeqNo != objectRevision.SeqNo)
            {
                return false;
            }
            if (this.TaskStepSeq != objectRevision.TaskStepSeq)
            {
                return false;
            }

            return true;
        }
    }
}
