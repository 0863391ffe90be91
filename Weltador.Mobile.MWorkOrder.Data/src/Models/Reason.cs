namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// A selectable reason code, such as a cancel, on-hold or incompletion cause.
    /// </summary>
    public class Reason
    {
        public string Content { get; set; }
        public string Description { get; set; }

        public static Reason Create(string content, string description)
        {
            return new Reason { Content = content, Description = description };
        }

        /// <summary>
        /// A reason whose description is the one in the user's language when that is preferred and the data holds one.
        /// </summary>
        public static Reason Create(string content, string description, string languageDescription, bool preferLanguageDescription)
        {
            return Create(content, preferLanguageDescription && !string.IsNullOrEmpty(languageDescription) ? languageDescription : description);
        }
    }
}
