namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A <see cref="Field"/> that renders as a hyperlink, which executes a <see cref="CommandField.Command"/>
    /// when the link is activated. 
    /// </summary>
    /// <remarks>
    /// What the link looks like can be specified as one or both of the following.
    /// <list type="number">
    /// <item>
    ///     <description>
    ///     If <see cref="Field.ImageSource"/> is set, the link will display as an image button 
    ///     and the <see cref="Field.ImageSource"/> value will set the path to the image.
    ///     </description>
    /// </item>
    /// <item>
    ///     <description>
    ///     The data source for the field can also be set to any textual data within the object collection through 
    ///     the <see cref="Field.SourceKey"/> property and in that case the data text will be used as the 
    ///     link display text.
    ///     </description>
    /// </item>
    /// </list>
    /// 
    /// </remarks>
    public class HyperlinkField : CommandField
    {
        /// <summary>
        /// <inheritdoc cref="Field()"/>
        /// </summary>
        public HyperlinkField()
        {
            // Rendering and the command behaviour come from CommandField; this only sets the type
            // name.
            FieldType = "HyperlinkField";
        }
    }
}
