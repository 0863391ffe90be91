namespace WelriVio.UI.Summaries
{
	using WelriVio.UI.Controls;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Class which holds the static UI definition for a summary card in the system,
	/// including the location of items, column widths and number of lines.
	/// </summary>
	internal sealed class SummaryLayout : ISummaryLayoutBuilder
    {
		/// <summary>
		/// Each row holds item ids in column order; rows keep the order they were added in.
		/// </summary>
		private List<string[]> _rows = new List<string[]>();
		private Dictionary<string, int> _maxLines = new Dictionary<string, int>();
		private Dictionary<string, LabelLocation> _labelLocations = new Dictionary<string, LabelLocation>();

		/// <summary>
		/// Gets the rows.
		/// </summary>
		/// <returns>An enumeration of rows in the layout</returns>
        public IEnumerable<string[]> Rows
        {
			get
			{
				return this._rows;
			}
        }

        /// <summary>
        /// Gets or sets the layout name.
        /// </summary>
        /// <value>  </value>
        public string LayoutName
        {
			get; private set;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="SummaryLayout"/> class.
		/// </summary>
		/// <param name="layoutName">Name of the layout.</param>
		public SummaryLayout(string layoutName)
        {
			LayoutName = layoutName;
        }
        
		/// <summary>
        /// Prepares an item so it has the correct defaults from this layout
        /// </summary>
        /// <param name="item">Item to secure defaults for</param>
		public void PrepareItem(SummaryDefItem item)
		{
			// Both lookups are keyed by item id, so a layout only affects items whose ids match
			// exactly, such as "row.column" for row items.
			int? maxLines = GetMaxLines(item.Id);
			if (maxLines.HasValue)
			{
				// Items with no setting in this layout keep their existing value rather than being
				// reset.
				item.MaxLines = maxLines.Value;
			}

			LabelLocation? location = GetLabelLocation(item.Id);
			if (location.HasValue)
			{
				item.LabelLocation = location.Value;
			}
		}

		/// <summary>
		/// Gets the maximum lines for a given item from the layout
		/// </summary>
		/// <param name="itemId">The id of the summary item def</param>
		/// <returns>A number of lines, or null if not defined</returns>
		public int? GetMaxLines(string itemId)
		{
			int maxLines;
			if (_maxLines.TryGetValue(itemId, out maxLines))
			{
				return maxLines;
			}
			return null;
		}

		/// <summary>
		/// Gets the label location for a given item from the layout
		/// </summary>
		/// <param name="itemId">The id of the summary item def</param>
		/// <returns>A label location, or null if not defined</returns>
		public LabelLocation? GetLabelLocation(string itemId)
		{
			LabelLocation location;
			if (_labelLocations.TryGetValue(itemId, out location))
			{
				return location;
			}
			return null;
		}

        /// <summary>
        /// Adds a row of item ids to the layout
        /// </summary>
        /// <param name="columns">The ids of the summary item defs in the row</param>
        void ISummaryLayoutBuilder.AddRow(params string[] columns)
		{
			// The array is stored as given, so an empty call adds a blank row.
			this._rows.Add(columns);
		}

		/// <summary>
		/// Sets the maximum lines for an item.
		/// </summary>
		/// <param name="itemId">The id of the summary item def</param>
		/// <param name="maxLines">The max lines.</param>
		void ISummaryLayoutBuilder.SetMaxLines(string itemId, int maxLines)
		{
			// Setting the same id again replaces the earlier value.
			this._maxLines[itemId] = maxLines;
		}

		/// <summary>
		/// Sets the location of a label for an item.
		/// </summary>
		/// <param name="itemId">The id of the summary item def</param>
		/// <param name="location">The location.</param>
		void ISummaryLayoutBuilder.SetLabelLocation(string itemId, LabelLocation location)
		{
			// Setting the same id again replaces the earlier location.
			_labelLocations[itemId] = location;
		}
    }
}
