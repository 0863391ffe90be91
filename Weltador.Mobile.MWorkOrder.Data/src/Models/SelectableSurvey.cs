namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A survey offered for selection: either one survey, or a workflow entry point whose surveys
    /// are picked when it is opened (Survey is then null).
    /// </summary>
    public class SelectableSurvey
    {
        public SurveyEntryPoint EntryPoint { get; set; }
        public SurveyRow Survey { get; set; }
        public string Name { get; set; }
    }
}
