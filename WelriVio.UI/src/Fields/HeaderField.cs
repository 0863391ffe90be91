namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A <see cref="Field"/> used to display a heading (or non-editable, read-only information) on
    /// <see cref="Presenters.BusinessObjectView"/>s.
    /// </summary>
    public class HeaderField : Field
    {
        /// <summary>
        /// <inheritdoc cref="Field()"/>
        /// </summary>
        public HeaderField()
        {
            // A heading is never editable and never required.
            FieldType = "HeaderField";
            Editability = FieldEditability.Never;
            IsRequired = false;
            IsSectionHeader = false;
        }

        /// <summary>
        /// Gets or sets whether or not this heading defines a new section of the form.
        /// </summary>
        public bool IsSectionHeader { get; set; }
    }
}
