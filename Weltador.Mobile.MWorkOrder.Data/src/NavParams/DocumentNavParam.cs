/*
 * Carries the identifiers a document screen needs: work order, task, an optional task step and
 * execution instance, and either one document revision or a list of them. Each static factory
 * fills a different subset of these and leaves the rest at their defaults of zero, null or false,
 * so which fields carry meaning depends on the factory used. The setters are private, so only this
 * class and the data-contract serializer write them. WorkTaskKey bundles the four task identifiers
 * that the task-based factories copy from, and compares by value across all four.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using WelriVio.UI;

namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    [DataContract]
    public class DocumentNavParam : NavigationParameter<DocumentNavParam>
    {
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }

        [DataMember]
        public long TaskSeq { get; private set; }

        /// <summary>
        /// Null means no task step was given; a step always arrives here as a nullable argument.
        /// </summary>
        [DataMember]
        public long? TaskStepSeq { get; private set; }
        [DataMember]
        public long? ExecutionInstanceSeq { get; private set; }

        [DataMember]
        public MobileDocumentRevisionRow DocumentRevision { get; private set; }

        [DataMember]
        public IEnumerable<MobileDocumentRevisionRow> DocumentRevisions { get; private set; }

        /// <summary>
        /// Copied from DocumentRevision.RowId when a revision is supplied; otherwise it stays 0.
        /// </summary>
        [DataMember]
        public long RevisionId { get; private set; }

        [DataMember]
        public bool HideAddScreen { get; private set; }
        [DataMember]
        public bool HideListScreen { get; private set; }

        public DocumentNavParam()
        {

        }

        /// <summary>
        /// Builds a parameter for a list of revisions within one execution instance;
        /// MobileWorkOrderSeq and RevisionId stay 0 and DocumentRevision stays null.
        /// </summary>
        public static DocumentNavParam FromDocumentRevisions(long taskSeq, long executionInstanceSeq, long? taskStepSeq, IEnumerable<MobileDocumentRevisionRow> documentRevisions)
        {
            var obj = new DocumentNavParam();
            obj.TaskSeq = taskSeq;
            obj.ExecutionInstanceSeq = executionInstanceSeq;
            if (taskStepSeq.HasValue)
            {
                obj.TaskStepSeq = taskStepSeq.Value;
            }
            obj.DocumentRevisions = documentRevisions;

            return obj;
        }

        /// <summary>
        /// Same as the overload above, except that ExecutionInstanceSeq is left null.
        /// </summary>
        public static DocumentNavParam FromDocumentRevisions(long taskSeq, long? taskStepSeq, IEnumerable<MobileDocumentRevisionRow> documentRevisions)
        {
            var obj = new DocumentNavParam();
            obj.TaskSeq = taskSeq;
            if (taskStepSeq.HasValue)
            {
                obj.TaskStepSeq = taskStepSeq.Value;
            }
            obj.DocumentRevisions = documentRevisions;

            return obj;
        }

        /// <summary>
        /// Builds from a task key and a single revision, which may be null; the key's null
        /// ExecutionInstanceSeq is left null here.
        /// </summary>
        public static DocumentNavParam FromTask(WorkTaskKey wtkey, MobileDocumentRevisionRow documentRevision, long? taskStepSeq=null)
        {
            var obj = new DocumentNavParam();
            obj.TaskSeq = wtkey.TaskSeq;
            obj.MobileWorkOrderSeq = wtkey.MobileWorkOrderSeq;
            if (wtkey.ExecutionInstanceSeq.HasValue)
            {
                obj.ExecutionInstanceSeq = wtkey.ExecutionInstanceSeq.Value;
            }
            obj.DocumentRevision = documentRevision;
            // The guard keeps a null revision from throwing when RowId is read; RevisionId then
            // stays 0.
            if (documentRevision != null)
            {
                obj.RevisionId = documentRevision.RowId;
            }
            if (taskStepSeq.HasValue)
            {
                obj.TaskStepSeq = taskStepSeq.Value;
            }

            return obj;
        }


        /// <summary>
        /// Copies the key's ExecutionInstanceSeq as is, null included, and carries the two hide
        /// flags; no revision is set, so RevisionId stays 0.
        /// </summary>
        public static DocumentNavParam FromTaskStep(WorkTaskKey wtKey, long taskStepSeq, bool hideAddScreen = false, bool hideListScreen = false)
        {
            return new DocumentNavParam()
            {
                TaskSeq = wtKey.TaskSeq,
                MobileWorkOrderSeq = wtKey.MobileWorkOrderSeq,
                ExecutionInstanceSeq = wtKey.ExecutionInstanceSeq,
                TaskStepSeq = taskStepSeq,
                HideAddScreen = hideAddScreen,
                HideListScreen = hideListScreen
            };
        }

        /// <summary>
        /// Reads documentRevision.RowId with no null check, so unlike FromTask this overload needs
        /// a non-null revision; TaskSeq stays 0.
        /// </summary>
        public static DocumentNavParam FromDocumentRevision(long mobileWorkOrderSeq, long? taskStepSeq, MobileDocumentRevisionRow documentRevision)
        {
            return new DocumentNavParam()
            {
                MobileWorkOrderSeq = mobileWorkOrderSeq,
                TaskStepSeq = taskStepSeq,
                DocumentRevision = documentRevision,
                RevisionId = documentRevision.RowId
            };
        }
    }

    /// <summary>
    /// Immutable key of a work task: work order number, mobile work order sequence, task sequence
    /// and an optional execution instance.
    /// </summary>
    [DataContract]
    public class WorkTaskKey
    {
        [DataMember]
        public long WoNo { get; private set; }
        [DataMember]
        public long MobileWorkOrderSeq { get; private set; }
        [DataMember]
        public long TaskSeq { get; private set; }
        [DataMember]
        public long? ExecutionInstanceSeq { get; private set; }

        public WorkTaskKey(long woNo, long mobileWorkOrderSeq, long taskSeq, long? executionInstanceSeq)
        {
            this.WoNo = woNo;
            this.MobileWorkOrderSeq = mobileWorkOrderSeq;
            this.TaskSeq = taskSeq;
            this.ExecutionInstanceSeq = executionInstanceSeq;

        }

        /// <summary>
        /// Value equality over all four fields; the nullable ExecutionInstanceSeq uses lifted ==,
        /// so two nulls match while null and 5 do not. A null argument or one of another type gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var wtkey = obj as WorkTaskKey;
            if (wtkey != null)
            {
                return (this.WoNo == wtkey.WoNo &&
                    this.MobileWorkOrderSeq == wtkey.MobileWorkOrderSeq &&
                     this.TaskSeq == wtkey.TaskSeq &&
                     this.ExecutionInstanceSeq == wtkey.ExecutionInstanceSeq);

            }
            return false;
        }
    }
}
