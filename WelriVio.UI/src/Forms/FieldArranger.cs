/*
 * Lays out a sequence of children on a grid of equal columns, packing them left to right into rows
 * by a column span taken from each item's size hint. Measure and Arrange each rebuild the rows
 * through CreateRows, which packs the items and then has every row call MeasureItem with its
 * computed pixel width, so MeasureItem runs for each child on every call to either. Arrange then
 * walks the rows top to bottom, places each item through PositionItem (mirrored when RightToLeft
 * is set) and reports any unused row tail to PositionEmpty after ClearEmpties has run. Subclasses
 * supply the hint, the measuring and the positioning of T.
 */
namespace WelriVio.UI.Forms
{
	using Controls;
	using System;
	using System.Collections.Generic;

	public abstract class FieldArranger<T>
	{
		protected FieldArranger()
		{
		}

		/// <summary>
		/// The children of this panel
		/// </summary>
		public IEnumerable<T> Children { get; set; }

		public int VerticalPadding { get; set; }

		public int HorizontalPadding { get; set; }

		/// <summary>
		/// Set this to the default width of your columns
		/// </summary>
		public int PreferedColumnWidth { get; set; } = 150;

		/// <summary>
		/// When non-zero, this replaces the available width in the column count only; pixel widths
		/// still come from the available width.
		/// </summary>
		public int DefaultWidth { get; set; }

		/// <summary>
		/// When set, the last element of each row is widened to span every column the row leaves
		/// free, both when measuring and when arranging.
		/// </summary>
		public bool LastColumnFillsRow { get; set; }	

		/// <summary>
		/// If set, the last element of a row with several elements gets its measured width and is aligned to the right.
		/// </summary>
		public bool AlignLastColumnRight { get; set; }

		/// <summary>
		/// if set, positions column from right to left
		/// </summary>
		public bool RightToLeft { get; set; }

		/// <summary>
		/// Measures the height of the element and then sets height, width to the correct values
		/// </summary>
		public void Measure(double availableWidth, out int width, out int height)
		{
			width = 0;
			height = 0;

			var columnInfo = new ColumnInfo(availableWidth, PreferedColumnWidth, HorizontalPadding, DefaultWidth);

			var rows = CreateRows(ref columnInfo);

			PanelRow firstRow = null;
			if (rows.Count > 0)
				firstRow = rows[0];

			foreach (var row in rows)
			{
				if (row != null)
				{
					// The first row and rows of zero height add no padding, so padding only
					// separates rows with content.
					if (row != firstRow && row.MeasuredHeight > 0)
					{
						// A padding at the top of the line.
						height = height + VerticalPadding;
					}
					height += row.MeasuredHeight;
					// Width counts columns times PreferedColumnWidth, not the pixel layout: a row
					// using 2 columns with PreferedColumnWidth 150 reports 300 whatever the
					// padding.
					width = Math.Max(width, row.ColumnsUsed * PreferedColumnWidth);
				}
			}
		}

		/// <summary>
		/// Arranges the children.
		/// </summary>
		/// <param name="availableWidth">Available width.</param>
		/// <returns>The height used up by the children - including any padding</returns>
		public virtual int Arrange(double availableWidth) 
		{
			var columnInfo = new ColumnInfo(availableWidth, PreferedColumnWidth, HorizontalPadding, DefaultWidth);

			var rows = CreateRows(ref columnInfo);

			// Runs after the rows are measured and before any item is placed, so subclasses can
			// reset whatever PositionEmpty filled on an earlier pass.
			ClearEmpties();

			var y = 0;
			foreach (var row in rows)
			{
				// Testing y > 0 means that leading rows of zero height add no padding either.
				if (y > 0 && row.MeasuredHeight > 0)
				{
					// A padding at the top of the line.
					y = y + VerticalPadding;
				}
				
				var w = row.Arrange(ref columnInfo, y);
				// The space left over at the end of the row is handed to PositionEmpty.
				// Subclasses can fill it after ClearEmpties has reset them.
				if (w < columnInfo.TotalWidth)
				{
					// w is the row's returned x, which already includes one trailing
					// HorizontalPadding; with RightToLeft the empty span starts at 0 and is not
					// mirrored.
					PositionEmpty(RightToLeft ? 0 : w, y, columnInfo.TotalWidth - w, row.MeasuredHeight);
				}

				y = y + row.MeasuredHeight;
			}

			return y;
		}

		/// <summary>
		/// Small spans 1 column, Large 4, FullWidth the whole row, and Medium or any other hint 2;
		/// a span wider than the grid is clipped later in CreateRows.
		/// </summary>
		private int GetElementColumnSpan(T item, int totalColumns)
		{
			switch (GetItemSizeHint(item))
			{
				case SizeHint.Small:
					return SmallElementColumns;
				case SizeHint.Large:
					return LargeElementColumns;
				case SizeHint.FullWidth:
					return totalColumns;
				default:
					return MediumElementColumns;
			}
		}

		/// <summary>
		/// Packs children greedily: an item that does not fit in a non-empty row starts a new one,
		/// and an item wider than the grid is clipped to the free columns of that fresh row, e.g. a
		/// Large item (4) in a 2-column grid gets 2. Null Children gives no rows. Each row is
		/// measured before returning, so callers get rows with heights set.
		/// </summary>
		private List<PanelRow> CreateRows(ref ColumnInfo columnInfo)
		{
			var rows = new List<PanelRow>();
			PanelRow currentRow = null;
			if (Children != null)
			{
				foreach (var child in Children)
				{
					if (currentRow == null)
					{
						currentRow = new PanelRow(this);
						rows.Add(currentRow);
					}

					var itemColumns = GetElementColumnSpan(child, columnInfo.TotalColumns);
					if (currentRow.Elements.Count > 0 && itemColumns + currentRow.ColumnsUsed > columnInfo.TotalColumns)
					{
						currentRow = new PanelRow(this);
						rows.Add(currentRow);
					}

					if ((itemColumns + currentRow.ColumnsUsed) > columnInfo.TotalColumns)
					{
						itemColumns = columnInfo.TotalColumns - currentRow.ColumnsUsed;
					}

					currentRow.ColumnsUsed += itemColumns;
					currentRow.Elements.Add(child);
					currentRow.ElementColumns.Add(itemColumns);
				}
			}

			foreach (var row in rows)
			{
				row.Measure(ref columnInfo);
			}

			return rows;
		}

		protected abstract Controls.SizeHint GetItemSizeHint(T item);

		protected abstract ItemSize MeasureItem(T item, int availableWidth);
		protected abstract void PositionItem(T item, int x, int y, int width, int height);

		/// <summary>
		/// Mirrors x against availableWidth for right-to-left layout, e.g. with width 620 an item
		/// at x 0 and 305 wide lands at 315.
		/// </summary>
		void PositionItem(T item, int x, int y, int width, int height, int availableWidth)
		{
			if (RightToLeft)
			{
				PositionItem(item, availableWidth - x - width, y, width, height);
			}
			else
			{
				PositionItem(item, x, y, width, height);
			}
		}

		protected virtual void ClearEmpties()
		{
		}

		protected virtual void PositionEmpty(int x, int y, int width, int height)
		{
		}

		/// <summary>
		/// Column geometry for one layout pass, computed once and passed by ref to each row.
		/// </summary>
		private struct ColumnInfo
		{
			public int TotalColumns { get; }

			public int TotalWidth { get; }

			public double NonPaddingColumnWidth { get; }

			public int HorizontalPadding { get; }

			public ColumnInfo(double availableWidth, int preferedColumnWidth, int horizontalPadding, int defaultWidth = 0)
			{
				// An unbounded width is replaced by 20000 so a finite column count can be derived.
				var width = double.IsPositiveInfinity(availableWidth) ? 20000 : (int)availableWidth;

				var calculatedColumns = defaultWidth != 0 ? defaultWidth / preferedColumnWidth : width / preferedColumnWidth;
				// Odd counts above one are rounded down to even, e.g. 620 / 150 = 4 stays 4 while
				// 750 / 150 = 5 becomes 4; a width below one column still yields 1 via Math.Max.
				if (calculatedColumns > 1)
				{
					if (calculatedColumns % 2 == 1)
					{
						calculatedColumns--;
					}
				}

				TotalColumns = Math.Max(calculatedColumns, 1);

				HorizontalPadding = horizontalPadding;

				TotalWidth = width;
				
				// Padding sits only between columns, so width 620, padding 10 and 4 columns leave
				// 590 / 4 = 147.5 per column.
				var widthExcludingPadding = width - (TotalColumns - 1) * horizontalPadding;
				
				NonPaddingColumnWidth = (double)widthExcludingPadding / TotalColumns;
			}

			/// <summary>
			/// Returns the right edge of the first usedColumns columns, flooring the fractional
			/// content width; with the numbers above, 2 columns end at floor(295) + 10 = 305 and 4
			/// end at 590 + 30 = 620.
			/// </summary>
			public int CalculateColumnEndX(int usedColumns)
			{
				var padding = (usedColumns - 1) * HorizontalPadding;
				return (int)Math.Floor(usedColumns * NonPaddingColumnWidth) + padding;
			}
		}

		/// <summary>
		/// One packed row: its items, the column span each was given and, after Measure, their
		/// sizes and the tallest height that all its items share.
		/// </summary>
		private sealed class PanelRow
		{
			readonly FieldArranger<T> _arranger;
			public List<T> Elements { get; } = new List<T>();
			public List<int> ElementColumns { get; } = new List<int>();
			public int MeasuredHeight { get; private set; }
			public int ColumnsUsed { get; set; }

			readonly List<ItemSize> _elementSizes = new List<ItemSize>();

			public PanelRow(FieldArranger<T> arranger)
			{
				_arranger = arranger;
			}

			/// <summary>
			/// Each item's width runs from the current x to the end of its column range and x then
			/// skips one padding, so the flooring in CalculateColumnEndX never accumulates across
			/// items.
			/// </summary>
			public void Measure(ref ColumnInfo columnInfo)
			{
				_elementSizes.Clear();
				MeasuredHeight = 0;

				var x = 0;
				var column = 0;
				for (var i = 0; i < Elements.Count; i++)
				{
					var item = Elements[i];
					var columns = ElementColumns[i];

					var last = i == Elements.Count - 1;

					if (last && _arranger.LastColumnFillsRow)
					{
						// Extends the last item over the columns the row left free; Math.Max keeps
						// its span when the row is already full.
						columns = Math.Max(columnInfo.TotalColumns - (ColumnsUsed - columns), columns);
					}

					column = column + columns;
					var width = columnInfo.CalculateColumnEndX(column) - x;

					var size = _arranger.MeasureItem(item, width);
					_elementSizes.Add(size);
					x += width + columnInfo.HorizontalPadding;

					MeasuredHeight = Math.Max(MeasuredHeight, size.Height);
				}
			}

			/// <summary>
			/// Repeats the width walk of Measure so each item is placed at the width it was
			/// measured with, giving every item the row's MeasuredHeight; returns the x after the
			/// last item plus one padding.
			/// </summary>
			public int Arrange(ref ColumnInfo columnInfo, int y)
			{
				var columnsLeft = columnInfo.TotalColumns;

				// Left position in precise px
				var x = 0;
				// Position as column index
				var column = 0;

				for (var i = 0; i < Elements.Count; i++)
				{
					var item = Elements[i];
					var position = i;
					var columns = ElementColumns[position];
					var last = i == Elements.Count - 1;

					if (last && _arranger.LastColumnFillsRow)
					{
						columns = Math.Max(columnInfo.TotalColumns - column, columns);
					}

					// Never lets a span run past the last grid column.
					if (columns > columnsLeft)
					{
						columns = columnsLeft;
					}

					column += columns;
					var x2 = columnInfo.CalculateColumnEndX(column);
					var width = x2 - x;

					// If there's extra space in the last column, right-align the fields
					if (last && Elements.Count > 1 && _arranger.AlignLastColumnRight)
					{
						// The item keeps its measured width, capped at the cell width, and is
						// pushed against the cell's right edge x2.
						var size = _elementSizes[position];
						var w = Math.Min(width, size.Width);
						_arranger.PositionItem(item, x2 - w, y, w, MeasuredHeight, columnInfo.TotalWidth);
					}
					else
					{
						_arranger.PositionItem(item, x, y, width, MeasuredHeight, columnInfo.TotalWidth);
					}

					x += width + columnInfo.HorizontalPadding;
					columnsLeft -= columns;
				}

				return x;
			}
		}

		const int SmallElementColumns = 1;
		const int MediumElementColumns = 2;
		const int LargeElementColumns = 4;

		/// <summary>
		/// Size reported by MeasureItem in whole pixels; the double constructor rounds up, e.g.
		/// 12.1 becomes 13.
		/// </summary>
		public struct ItemSize
		{
			public int Width { get; }
			public int Height { get; }

			public ItemSize(double width, double height)
			{
				// There's no point working with fractions
				Width = (int)Math.Ceiling(width);
				Height = (int)Math.Ceiling(height);
			}

			public ItemSize(int width, int height)
			{
				Width = width;
				Height = height;
			}
		}
	}
}
