/*
 * Defines a table row holding one captured signature for a task: who signed, when, what kind of
 * signature it is, and the signature bytes. The three long fields ExecutionInstanceSeq, TaskSeq
 * and MobSignatureLineNo make up a declared unique index. Each setter forwards a new value to the
 * inherited SetProperty only when it differs from the stored one.
 */
using WelriVio.Data;
using System;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// The three index columns are plain longs starting at 0. Two rows created without setting them
    /// therefore share the key 0, 0, 0 and conflict on the unique index.
    /// </summary>
    [Table]
    [Index(Name = "ix_mobile_task_signature", Columns = "ExecutionInstanceSeq, MobSignatureLineNo, TaskSeq", Unique = true)]
    public class MobileTaskSignatureRow : RowBase, ITaskChild
    {
        private string _actualSignee = null;
        private System.Nullable<System.DateTime> _created = null;
        private string _createdBy = null;
        /// <summary>
        /// Defaults to 0 rather than null. Assigning 0 on a new row is not a change, so SetProperty
        /// is not called for it.
        /// </summary>
        private long _executionInstanceSeq = default(long);
        /// <summary>
        /// Compared by reference in the setter. A different array with identical bytes counts as a
        /// change, while editing bytes inside the current array never passes through the setter at
        /// all.
        /// </summary>
        private byte[] _mobSignature = null;
        private long _mobSignatureLineNo = default(long);
        /// <summary>
        /// Null means no signature type has been set, which is distinct from every enum member.
        /// </summary>
        private System.Nullable<MobileTaskSignatureType> _mobSignatureType = null;
        /// <summary>
        /// MobSignedBy, ActualSignee and CreatedBy are three separate strings, and nothing here
        /// copies one into another.
        /// </summary>
        private string _mobSignedBy = null;
        /// <summary>
        /// Created and RegTime are independent nullable timestamps with no ordering enforced, and
        /// both use the ticks-only DateTime comparison.
        /// </summary>
        private System.Nullable<System.DateTime> _regTime = null;
        private long _taskSeq = default(long);

        public MobileTaskSignatureRow()
        {
        }

        /// <summary>
        /// The user who signed.
        /// </summary>
        [Column(Storage = "_actualSignee")]
        public string ActualSignee
        {
            get
            {
                return this._actualSignee;
            }
            set
            {
                if ((this._actualSignee != value))
                {
                    SetProperty(ref this._actualSignee, value, "ActualSignee");
                }
            }
        }

        [Column(Storage = "_created")]
        public System.Nullable<System.DateTime> Created
        {
            get
            {
                return this._created;
            }
            set
            {
                if ((this._created != value))
                {
                    SetProperty(ref this._created, value, "Created");
                }
            }
        }

        [Column(Storage = "_createdBy")]
        public string CreatedBy
        {
            get
            {
                return this._createdBy;
            }
            set
            {
                if ((this._createdBy != value))
                {
                    SetProperty(ref this._createdBy, value, "CreatedBy");
                }
            }
        }

        [Column(Storage = "_executionInstanceSeq")]
        public long ExecutionInstanceSeq
        {
            get
            {
                return this._executionInstanceSeq;
            }
            set
            {
                if ((this._executionInstanceSeq != value))
                {
                    SetProperty(ref this._executionInstanceSeq, value, "ExecutionInstanceSeq");
                }
            }
        }

        [Column(Storage = "_mobSignature")]
        public byte[] MobSignature
        {
            get
            {
                return this._mobSignature;
            }
            set
            {
                // The != here is reference inequality on arrays, not a byte-by-byte comparison.
                if ((this._mobSignature != value))
                {
                    SetProperty(ref this._mobSignature, value, "MobSignature");
                }
            }
        }

        [Column(Storage = "_mobSignatureLineNo")]
        public long MobSignatureLineNo
        {
            get
            {
                return this._mobSignatureLineNo;
            }
            set
            {
                if ((this._mobSignatureLineNo != value))
                {
                    SetProperty(ref this._mobSignatureLineNo, value, "MobSignatureLineNo");
                }
            }
        }

        [Column(Storage = "_mobSignatureType")]
        public System.Nullable<MobileTaskSignatureType> MobSignatureType
        {
            get
            {
                return this._mobSignatureType;
            }
            set
            {
                if ((this._mobSignatureType != value))
                {
                    SetProperty(ref this._mobSignatureType, value, "MobSignatureType");
                }
            }
        }

        [Column(Storage = "_mobSignedBy")]
        public string MobSignedBy
        {
            get
            {
                return this._mobSignedBy;
            }
            set
            {
                if ((this._mobSignedBy != value))
                {
                    SetProperty(ref this._mobSignedBy, value, "MobSignedBy");
                }
            }
        }

        [Column(Storage = "_regTime")]
        public System.Nullable<System.DateTime> RegTime
        {
            get
            {
                return this._regTime;
            }
            set
            {
                if ((this._regTime != value))
                {
                    SetProperty(ref this._regTime, value, "RegTime");
                }
            }
        }

        [Column(Storage = "_taskSeq")]
        public long TaskSeq
        {
            get
            {
                return this._taskSeq;
            }
            set
            {
                if ((this._taskSeq != value))
                {
                    SetProperty(ref this._taskSeq, value, "TaskSeq");
                }
            }
        }
    }
}
