/*
 * Maps FndDynamicAssistSetup to fnd_dynamic_assist_setup with plain auto-properties and no key or
 * index declared. Each row holds a label, description and entity, several function names as
 * strings, two nullable Double step values and a nullable resume flag.
 */
namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd_dynamic_assist_setup")]
    public partial class FndDynamicAssistSetup
    {
        [global::WelriVio.Data.ColumnAttribute()]
        public System.String Label { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String Description { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String Entity { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String InitMetaFunction { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String StepsMetaFunction { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String FinishMetaFunction { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.String NextStepFunction { get; set; }

        /// <summary>
        /// Stored as a nullable Double rather than an integer, so callers treating it as a count
        /// must convert it and handle null.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute()]
        public System.Double? NumberOfSteps { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.Double? StartStep { get; set; }

        [global::WelriVio.Data.ColumnAttribute()]
        public System.Boolean? ResumeSupported { get; set; }
    }
}
