using System.Runtime.Serialization;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Params for the navigating to the EI detail screens.
    /// </summary>
    [DataContract]
    public class EIKey
    {
        /// <summary>
        /// Gets or sets Task Seq.
        /// </summary>
        [DataMember]
        public long TaskSeq { get; set; }

        /// <summary>
        /// Where Eis joint task
        /// </summary>
        [DataMember]
        public long ExecutionInstanceSeq { get; set; }

        /// <summary>
        /// Creates a new key from the execution instance and task sequences.
        /// </summary>
        public EIKey(long eiSeq, long taskSeq)
        {
            // The parameter order is execution instance first, task second, the reverse of the key
            // string below.
            ExecutionInstanceSeq = eiSeq;
            TaskSeq = taskSeq;
        }

        /// <summary>
        /// To compare the equality of two eikeys
        /// </summary>
        public override bool Equals(object obj)
        {
            // Equals is overridden without GetHashCode, so hash-based collections can treat equal
            // keys as different.
            var key = obj as EIKey;
            if(key == null)
            {
                return false;
            }
            return ExecutionInstanceSeq == key.ExecutionInstanceSeq && TaskSeq == key.TaskSeq;
        }

        /// <summary>
        /// Returns the concatenated value of TaskSeq and ExecutionInstanceSeq as string. 
        /// </summary>
        /// <returns>TaskSeq and ExecutionInstanceSeq as string</returns>
        public string GetKeyString()
        {
            // A separator keeps the two values apart, so TaskSeq 1 with ExecutionInstanceSeq 23 and
            // TaskSeq 12 with 3 give different strings.
            return $"{TaskSeq}_{ExecutionInstanceSeq}";
        }
    }
}
