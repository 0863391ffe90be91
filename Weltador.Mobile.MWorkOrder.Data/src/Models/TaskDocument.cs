namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A document revision attached to a task or one of its steps, with its document class.
    /// </summary>
    public class TaskDocument
    {
        public MobileDocumentRevisionRow DocumentRevision { get; set; }
        public MobileDocClassRow MobileDocumentClass { get; set; }

        /// <summary>
        /// What the document is attached to, read from the logical unit in front of its key
        /// reference, e.g. "JtTaskStep:TASK_SEQ=12^TASK_STEP_SEQ=3^".
        /// </summary>
        public DocAssignType DocKeyType
        {
            get
            {
                var keyRef = DocumentRevision?.F1KeyRef ?? string.Empty;
                if (keyRef.StartsWith("JtTaskStep:", System.StringComparison.Ordinal))
                    return DocAssignType.TaskStep;
                if (keyRef.StartsWith("JtTask:", System.StringComparison.Ordinal))
                    return DocAssignType.Task;
                if (keyRef.StartsWith("JtExecutionInstance:", System.StringComparison.Ordinal))
                    return DocAssignType.ExecutionInstance;
                return DocAssignType.None;
            }
        }
    }
}
