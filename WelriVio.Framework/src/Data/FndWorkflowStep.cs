namespace WelriVio.Framework.Data
{
    /// <summary>
    /// A workflow step as a workflow's dynamic setup function returns it: the configured step's
    /// name and the sequence the server gives it.
    /// </summary>
    public sealed class FndWorkflowStep
    {
        public string Name { get; set; }
        public long? Sequence { get; set; }
    }
}
