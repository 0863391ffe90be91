namespace WelriVio.UI.Charts
{
    /// <summary>
    /// The text label for each of an axis.
    /// </summary>
    public class AxisLabels
    {
        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>
        /// The x.
        /// </value>
        public string X { get; set; }

        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>
        /// The y.
        /// </value>
        public string Y { get; set; }
    }
}
