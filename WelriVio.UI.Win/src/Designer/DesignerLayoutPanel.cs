/*
 * Lays out designer items in rows and columns taken from the attached Row and Column properties,
 * and supports drag reordering of those items. MeasureOverride rebuilds the row lists in
 * _elementRows, assigns tab order and label sizing groups, and measures each row. ArrangeOverride
 * then places rows top to bottom from that same cached list, so a measure pass must run before
 * arrange. Items without a row each get a row of their own after the ranked rows. Reordering runs
 * BeginReorder, then ContinueReorder on each move, then EndReorder, which returns the elements
 * whose row or column changed without applying the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.UI.Controls;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace WelriVio.UI.Designer
{
	public class DesignerLayoutPanel : Panel
	{
		/// <summary>
		/// Attached Row and Column default to -1, and a negative Row marks an element as unranked.
		/// Changing either re-measures the parent panel.
		/// </summary>
		public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(UIElement), new PropertyMetadata(-1, OnColumnChangedCallback));
		public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(UIElement), new PropertyMetadata(-1, OnRowChangedCallback));
		/// <summary>
		/// Each padding and alignment property invalidates measure on change, because each one
		/// affects the widths or label groups computed there.
		/// </summary>
		public static readonly DependencyProperty VerticalPaddingProperty = DependencyProperty.Register("VerticalPadding", typeof(double), typeof(DesignerLayoutPanel), new PropertyMetadata(0.0, OnVerticalPaddingCallback));
		public static readonly DependencyProperty HorizontalPaddingProperty = DependencyProperty.Register("HorizontalPadding", typeof(double), typeof(DesignerLayoutPanel), new PropertyMetadata(0.0, OnHorizontalPaddingCallback));
		public static readonly DependencyProperty RightAlignLastColumnProperty = DependencyProperty.Register("RightAlignLastColumn", typeof(bool), typeof(DesignerLayoutPanel), new PropertyMetadata(false, OnRightAlignLastColumnCallback));
		public static readonly DependencyProperty AlignLabelsProperty = DependencyProperty.Register("AlignLabels", typeof(bool), typeof(DesignerLayoutPanel), new PropertyMetadata(false, OnAlignLabelsChanged));
		/// <summary>
		/// The item being dragged between BeginReorder and EndReorder; null otherwise.
		/// </summary>
		private FrameworkElement _reorderingElement;
		/// <summary>
		/// Rows built by the last measure pass, reused by arrange and by reordering; null until the
		/// first measure.
		/// </summary>
		private List<List<UIElement>> _elementRows = null;

		public static int GetColumn(DependencyObject obj)
		{
			return (int)obj.GetValue(ColumnProperty);
		}

		public static void SetColumn(DependencyObject obj, int value)
		{
			obj.SetValue(ColumnProperty, value);
		}

		private static void OnColumnChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback runs on the child, so the panel is found as its visual parent. Nothing
			// is invalidated if that parent is not a DesignerLayoutPanel.
			var panel = VisualTreeHelper.GetParent(d) as DesignerLayoutPanel;
			if (panel != null)
				panel.InvalidateMeasure();
		}

		public static int GetRow(DependencyObject obj)
		{
			return (int)obj.GetValue(RowProperty);
		}

		public static void SetRow(DependencyObject obj, int value)
		{
			obj.SetValue(RowProperty, value);
		}

		private static void OnRowChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var panel = VisualTreeHelper.GetParent(d) as DesignerLayoutPanel;
			if (panel != null)
				panel.InvalidateMeasure();
		}

		public double VerticalPadding
		{
			get { return (double)GetValue(VerticalPaddingProperty); }
			set { SetValue(VerticalPaddingProperty, value); }
		}

		private static void OnVerticalPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var layout = (DesignerLayoutPanel)d;
			if (layout != null)
				layout.InvalidateMeasure();
		}

		public double HorizontalPadding
		{
			get { return (double)GetValue(HorizontalPaddingProperty); }
			set { SetValue(HorizontalPaddingProperty, value); }
		}

		private static void OnHorizontalPaddingCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var layout = (DesignerLayoutPanel)d;
			if (layout != null)
				layout.InvalidateMeasure();
		}

		public bool RightAlignLastColumn
		{
			get { return (bool)GetValue(RightAlignLastColumnProperty); }
			set { SetValue(RightAlignLastColumnProperty, value); }
		}

		private static void OnRightAlignLastColumnCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var layout = (DesignerLayoutPanel)d;
			if (layout != null)
				layout.InvalidateMeasure();
		}

		public bool AlignLabels
		{
			get { return (bool)GetValue(AlignLabelsProperty); }
			set { SetValue(AlignLabelsProperty, value); }
		}

		private static void OnAlignLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var layout = (DesignerLayoutPanel)d;
			if (layout != null)
				layout.InvalidateMeasure();
		}

		/// <summary>
		/// Label sizing groups kept across measures: one per row index for top labels, and one per
		/// column key for left labels. The key is (0, 0) for the first column of every row, so all
		/// first columns share one group. Later columns use (column count, index), so column 1 of a
		/// three-column row uses (3, 1) and aligns only with rows of the same width.
		/// </summary>
		private Dictionary<int, SizingGroup> _rowSizingGroups = new Dictionary<int, SizingGroup>();
		private Dictionary<Tuple<int, int>, SizingGroup> _columnSizingGroups = new Dictionary<Tuple<int, int>, SizingGroup>();

		public DesignerLayoutPanel()
		{
		}

		/// <summary>
		/// Groups children by Row in ascending row order, sorts each group by Column, and appends
		/// each unranked child as a one-element row. Row numbers need not be contiguous: rows 2 and
		/// 5 become list indices 0 and 1.
		/// </summary>
		private List<List<UIElement>> GetElementRows()
		{
			var unranked = new List<UIElement>();
			var ranked = new SortedDictionary<int, List<UIElement>>();

			foreach (UIElement element in Children)
			{
				var row = GetRow(element);
				if (row < 0)
				{
					unranked.Add(element);
					continue;
				}
				List<UIElement> rowElements;
				if (!ranked.TryGetValue(row, out rowElements))
				{
					rowElements = new List<UIElement>();
					ranked[row] = rowElements;
				}
				rowElements.Add(element);
			}

			var rows = new List<List<UIElement>>();
			foreach (var row in ranked)
			{
				row.Value.Sort((UIElement x, UIElement y) => GetColumn(x).CompareTo(GetColumn(y)));
				rows.Add(row.Value);
			}
			foreach (var element in unranked)
			{
				rows.Add(new List<UIElement> { element });
			}

			return rows;
		}

		/// <summary>
		/// Uses list positions rather than the attached Row values, so gaps in the row numbering
		/// collapse. Tab indices follow reading order over the rebuilt rows. An element whose
		/// sizing groups have just changed is measured at the full available size first, and every
		/// element is measured again inside MeasureRow.
		/// </summary>
		protected override Size MeasureOverride(Size availableSize)
		{
			Size desiredSize = new Size();

			_elementRows = GetElementRows();

			int nextTabIndex = 0;
			for (int row = 0; row < _elementRows.Count; row++)
			{
				var rowElements = _elementRows[row];

				for (int col = 0; col < rowElements.Count; col++)
				{
					var element = rowElements[col];
					if (element is Control)
						((Control)element).TabIndex = nextTabIndex++;
					if (UpdateSizingGroups(element, row, col, rowElements.Count, availableSize.Width))
						element.Measure(new Size(availableSize.Width, availableSize.Height));
				}
			}

			// Tracks the widest element at each column position, grouped by how many columns a row
			// has. Desired width is the largest sum of a group's widths plus HorizontalPadding
			// between them; for example, two-column rows with widest columns 100 and 150 and
			// padding 10 need 260.
			var columnWidths = new Dictionary<int, double[]>();
			foreach (var elementRow in _elementRows)
			{
				double rowHeight = MeasureRow(availableSize.Width, elementRow);
				// Padding goes only between rows: it is skipped before the first row and also
				// after any leading rows of zero height.
				if (desiredSize.Height > 0)
					desiredSize.Height += VerticalPadding;
				desiredSize.Height += rowHeight;

				double[] colWidth;
				if (!columnWidths.TryGetValue(elementRow.Count, out colWidth))
				{
					colWidth = new double[elementRow.Count];
					columnWidths[elementRow.Count] = colWidth;
				}
				for (int i = 0; i < elementRow.Count; i++)
				{
					var colWid = elementRow[i].DesiredSize.Width;
					if (colWid > colWidth[i])
						colWidth[i] = colWid;
				}
			}

			foreach (var widthGroup in columnWidths)
			{
				double width = 0.0;
				foreach (var colWid in widthGroup.Value)
				{
					if (width > 0)
						width += HorizontalPadding;
					width += colWid;
				}
				if (width > desiredSize.Width)
					desiredSize.Width = width;
			}

			// The result is clamped so the panel never asks for more than the size it was offered.
			desiredSize.Width = Math.Min(desiredSize.Width, availableSize.Width);
			desiredSize.Height = Math.Min(desiredSize.Height, availableSize.Height);
			return desiredSize;
		}

		/// <summary>
		/// Measures each element of a row at its share of maxWidth and returns the tallest desired
		/// height. Label-group widths are first subtracted from maxWidth, the remainder is split
		/// evenly, and each column adds back its own group width. For example, maxWidth 600 with
		/// two columns whose label groups are 100 and 80 leaves 420, so 210 each, giving widths 310
		/// and 290.
		/// </summary>
		private double MeasureRow(double maxWidth, List<UIElement> columns)
		{
			double rowHeight = 0;

			double evenColWidth = maxWidth / columns.Count;
			double width = maxWidth;

			for (int i = 0; i < columns.Count; i++)
			{
				var tuple = i == 0 ? new Tuple<int, int>(0, i) : new Tuple<int, int>(columns.Count, i);
				SizingGroup sizingGroup;
				if (_columnSizingGroups.TryGetValue(tuple, out sizingGroup))
					width -= sizingGroup.DesiredSize;
			}
			// Labels wider than the row leave no shared width rather than a negative one.
			if (width < 0)
				width = 0;

			for (int i = 0; i < columns.Count; i++)
			{
				var element = columns[i];
				double colWidth = width / columns.Count;
				var tuple = i == 0 ? new Tuple<int, int>(0, i) : new Tuple<int, int>(columns.Count, i);
				SizingGroup sizingGroup;
				if (_columnSizingGroups.TryGetValue(tuple, out sizingGroup))
					colWidth += sizingGroup.DesiredSize;

				colWidth = Math.Round(colWidth);

				// With RightAlignLastColumn, the second-to-last column also receives the part of
				// an even share that the last column's current desired width leaves unused. For
				// example, an even share of 300 and a last column wanting 120 adds 180.
				if (RightAlignLastColumn && columns.Count > 1 && i == columns.Count - 2)
				{
					var nextElement = columns[i + 1];
					element.Measure(new Size(evenColWidth, double.PositiveInfinity));
					var stretch = evenColWidth - nextElement.DesiredSize.Width;
					if (stretch > 0)
					{
						colWidth += stretch;
					}
				}

				// Height is unconstrained so each element reports its natural height at the chosen
				// width.
				element.Measure(new Size(colWidth, double.PositiveInfinity));
				rowHeight = Math.Max(element.DesiredSize.Height, rowHeight);
			}

			return rowHeight;
		}

		/// <summary>
		/// When AlignLabels is on, attaches label-sizable items to the row's top group and the
		/// column's left group; when it is off, detaches them. Returns true only if an assignment
		/// changed. Elements that are not ILabelSizableItem are left alone and return false.
		/// </summary>
		private bool UpdateSizingGroups(UIElement element, int row, int col, int totalCols, double availableWidth)
		{
			bool result = false;
			var sizable = element as ILabelSizableItem;
			if (sizable != null)
			{
				if (AlignLabels)
				{
					SizingGroup topSizingGroup;
					if (!_rowSizingGroups.TryGetValue(row, out topSizingGroup))
					{
						topSizingGroup = new SizingGroup();
						_rowSizingGroups[row] = topSizingGroup;
					}
					if (sizable.TopSizingGroup != topSizingGroup)
					{
						sizable.TopSizingGroup = topSizingGroup;
						result = true;
					}

					var columnTuple = col == 0 ? new Tuple<int, int>(0, col) : new Tuple<int, int>(totalCols, col);
					SizingGroup leftSizingGroup;
					if (!_columnSizingGroups.TryGetValue(columnTuple, out leftSizingGroup))
					{
						leftSizingGroup = new SizingGroup();
						_columnSizingGroups[columnTuple] = leftSizingGroup;
					}

					// The left group's cap is reset on every pass to half an even column share, so
					// a width of 800 over 4 columns caps labels at 100.
					leftSizingGroup.MaxDesiredSize = availableWidth / totalCols / 2;
					if (sizable.LeftSizingGroup != leftSizingGroup)
					{
						sizable.LeftSizingGroup = leftSizingGroup;
						result = true;
					}
				}
				else
				{
					if (sizable.TopSizingGroup != null)
					{
						sizable.TopSizingGroup = null;
						result = true;
					}
					if (sizable.LeftSizingGroup != null)
					{
						sizable.LeftSizingGroup = null;
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Stacks the rows cached by the last measure, adds VerticalPadding between non-empty rows,
		/// and gives each row the height of its tallest element. The panel always takes the whole
		/// final size.
		/// </summary>
		protected override Size ArrangeOverride(Size finalSize)
		{
			double y = 0;
			foreach (var row in _elementRows)
			{
				if (row.Count > 0)
				{
					if (y > 0)
						y += VerticalPadding;
					double height = ArrangeRow(y, finalSize.Width, row);
					y += height;
				}
			}
			return finalSize;
		}

		/// <summary>
		/// Splits the row width after padding into maxWidth, which is an even share per column, and
		/// freeWidthWithoutLabel, which is the even share left once every column's label width is
		/// removed. For example, width 620, padding 10 and two columns with labels 100 and 80 give
		/// 610 free and maxWidth 305; 430 then remains, so 215 each.
		/// </summary>
		private double ArrangeRow(double y, double rowWidth, List<UIElement> columns)
		{
			double rowHeight = 0;
			foreach (var element in columns)
			{
				rowHeight = Math.Max(element.DesiredSize.Height, rowHeight);
			}

			var freeWidth = rowWidth;
			if (HorizontalPadding > 0)
				freeWidth -= (columns.Count - 1) * HorizontalPadding;
			if (freeWidth < 0)
				freeWidth = 0;

			var maxWidth = freeWidth / columns.Count;
			for (int i = 0; i < columns.Count; i++)
			{
				freeWidth -= GetColumnLabelWidth(columns.Count, i);
			}
			if (freeWidth < 0)
				freeWidth = 0;
			var freeWidthWithoutLabel = freeWidth / columns.Count;

			double x = 0;
			for (int i = 0; i < columns.Count; i++)
			{
				var width = ArrangeColumn(x, y, rowWidth, rowHeight, columns, i, maxWidth, freeWidthWithoutLabel);
				// x advances by each column's width plus padding, so padding sits only between
				// columns.
				x += width + HorizontalPadding;
			}
			return rowHeight;
		}

		/// <summary>
		/// A column is normally its label width plus the even free share, rounded; in the
		/// ArrangeRow example the first column gets 100 + 215 = 315.
		/// </summary>
		private double ArrangeColumn(double x, double y, double rowWidth, double rowHeight, List<UIElement> columns, int colIndex, double maxWidth, double freeWidthWithoutLabel)
		{
			var element = columns[colIndex];

			var colWidth = GetColumnLabelWidth(columns.Count, colIndex) + freeWidthWithoutLabel;
			colWidth = Math.Round(colWidth);

			// The second-to-last column stretches to end HorizontalPadding before the last
			// column's desired width, which is capped at maxWidth. The last column then ends
			// exactly at the row's right edge. For example, with a row of 620, the second-to-last
			// column starting at 0, padding 10 and a last column wanting 120, the columns are 490
			// and 120, and the last starts at 500.
			if (RightAlignLastColumn && columns.Count > 1)
			{
				if (colIndex == columns.Count - 1)
				{
					colWidth = Math.Min(maxWidth, rowWidth - x);
					colWidth = Math.Max(0, colWidth);
				}
				else if (colIndex == columns.Count - 2)
				{
					var nextWidth = Math.Min(maxWidth, columns[colIndex + 1].DesiredSize.Width);
					colWidth = Math.Max(0.0, rowWidth - x - nextWidth - HorizontalPadding);
				}
			}


			element.Arrange(new Rect(x, y, colWidth, rowHeight));
			return colWidth;
		}

		/// <summary>
		/// Returns the width of the column's label group, looked up with the same (0, 0) or (count,
		/// index) key. Returns 0 when no item has created that group.
		/// </summary>
		private double GetColumnLabelWidth(int rowColumnCount, int colIndex)
		{
			var tuple = colIndex == 0 ? new Tuple<int, int>(0, colIndex) : new Tuple<int, int>(rowColumnCount, colIndex);
			SizingGroup sizingGroup;
			if (_columnSizingGroups.TryGetValue(tuple, out sizingGroup))
				return sizingGroup.DesiredSize;
			return 0.0;
		}

		/// <summary>
		/// Starts a drag: remembers the item, raises its z-index so it draws above its siblings,
		/// switches it to the dragging state and shows drop hints for the starting point.
		/// </summary>
		internal void BeginReorder(Control item, Windows.Foundation.Point point)
		{
			_reorderingElement = item;
			Canvas.SetZIndex(item, 100);
			VisualStateManager.GoToState(item, DesignerItem.DragStatesDragging, true);
			ContinueReorder(point);
		}

		/// <summary>
		/// Recomputes the drop target for the pointer and refreshes hint states on the other items,
		/// using the rows from the last measure pass.
		/// </summary>
		internal void ContinueReorder(Windows.Foundation.Point point)
		{
			int newRow;
			bool createRow;
			int newColumn;
			CalculateNewLocation(_elementRows, point, out newRow, out createRow, out newColumn);
			SetReorderStates(_elementRows, newRow, createRow, newColumn);
		}

		/// <summary>
		/// Walks the rows by their tallest desired heights, ignoring VerticalPadding, to find the
		/// row under point.Y. In the top 15% of a row a new row is created before it, in the bottom
		/// 15% a new row after it, and otherwise the item joins that row. For example, a 40-high
		/// row starting at 0 with Y at 36 gives pos 0.9, so a new row goes after it.
		/// </summary>
		private void CalculateNewLocation(List<List<UIElement>> rows, Windows.Foundation.Point point, out int newRow, out bool createRow, out int newColumn)
		{
			newRow = 0;
			createRow = false;
			newColumn = 0;

			double rowStart = 0;
			for (int i = 0; i < rows.Count; i++)
			{
				var row = rows[i];

				double rowHeight = 0.0;
				foreach (var element in row)
				{
					rowHeight = Math.Max(element.DesiredSize.Height, rowHeight);
				}

				double oldRowStart = rowStart;
				rowStart += rowHeight;
				if (point.Y > rowStart) // after this row
				{
					newRow++;
					continue;
				}

				var pos = (point.Y - oldRowStart) / rowHeight;
				if (pos < 0.15) // insert row on low threshold
				{
					createRow = true;
					break;
				}
				else if (pos > 0.85) // insert row on high threshold
				{
					createRow = true;
					newRow++;
					break;
				}
				else // put in this row
				{
					break;
				}
			}

			// A point below every row, or an empty row list, creates a new last row.
			if (newRow >= rows.Count)
			{
				newRow = rows.Count;
				createRow = true;
			}

			if (!createRow)
			{
				var rowColumns = rows[newRow];
				if (rowColumns.Count > 0)
				{
					// Columns are even slices of the panel width. When the dragged item is already
					// in this row, floor picks the slice under the pointer; otherwise round picks
					// the nearest slot boundary. For example, width 600, three columns and X at
					// 350 give 1 with floor and 2 with round.
					var colWidth = ActualWidth / rowColumns.Count;
					bool isInRow = rowColumns.IndexOf(_reorderingElement) >= 0;
					if (isInRow)
						newColumn = Math.Max(0, (int)Math.Floor(point.X / colWidth));
					else
						newColumn = Math.Max(0, (int)Math.Round(point.X / colWidth));
					if (newColumn > rowColumns.Count)
						newColumn = rowColumns.Count;
				}
			}
		}

		/// <summary>
		/// Finishes a drag: resets z-index and hint states, computes the drop target, and rebuilds
		/// the rows from a fresh GetElementRows with the item moved to the target. Empty rows are
		/// dropped, and the result lists the moved elements with their new row and column; the
		/// panel itself is not changed.
		/// </summary>
		internal IEnumerable<Tuple<UIElement, int, int>> EndReorder(Windows.Foundation.Point point)
		{
			Windows.UI.Xaml.Controls.Canvas.SetZIndex(_reorderingElement, 0);

			var oldRowList = GetElementRows();
			ClearReorderStates(_elementRows);

			int newRow;
			bool createRow;
			int newColumn;
			CalculateNewLocation(_elementRows, point, out newRow, out createRow, out newColumn);

			// A target past the end gets a new empty row appended so the loop reaches it. If
			// createRow is also set, another empty row is inserted there, and the appended one is
			// later dropped as empty.
			if (newRow >= oldRowList.Count)
				oldRowList.Add(new List<UIElement>());
			for (int row = 0; row < oldRowList.Count; row++)
			{
				// Inserting shifts the old row down, and the loop still removes the item from it
				// on the next pass.
				if (row == newRow && createRow)
					oldRowList.Insert(row, new List<UIElement>());

				var elementRow = oldRowList[row];
				elementRow.Remove(_reorderingElement);
				if (row == newRow)
				{
					// The clamp comes after the item's own removal, because removing it leaves its
					// old row one slot shorter.
					if (newColumn > elementRow.Count)
						newColumn = elementRow.Count;
					elementRow.Insert(newColumn, _reorderingElement);
				}
			}
			_reorderingElement = null;
			oldRowList.RemoveAll((x) => x.Count == 0);

			return CalculateChangedLocations(oldRowList);
		}

		/// <summary>
		/// Compares each element's list position with its attached Row and Column and reports only
		/// those that differ. Elements shifted by gaps in the row numbering, and unranked elements
		/// with Row -1, are therefore reported too.
		/// </summary>
		private IEnumerable<Tuple<UIElement, int, int>> CalculateChangedLocations(List<List<UIElement>> newRows)
		{
			var changed = new List<Tuple<UIElement, int, int>>();
			for (int row = 0; row < newRows.Count; row++)
			{
				var rowLayouts = newRows[row];

				for (int col = 0; col < rowLayouts.Count; col++)
				{
					var element = rowLayouts[col];
					int oldRow = GetRow(element);
					int oldCol = GetColumn(element);

					if (row != oldRow || col != oldCol)
					{
						changed.Add(new Tuple<UIElement, int, int>(element, row, col));
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// In the target row, when no new row is created, the other items show left or right hints
		/// around newColumn. In every other row, items show top hints above newRow and bottom hints
		/// at or below it.
		/// </summary>
		private void SetReorderStates(List<List<UIElement>> rows, int newRow, bool createRow, int newColumn)
		{
			for (int row = 0; row < rows.Count; row++)
			{
				var rowLayouts = rows[row];

				if (!createRow && row == newRow)
				{
					// in this row
					for (int col = 0; col < rowLayouts.Count; col++)
					{
						var item = rowLayouts[col] as Control;
						if (item != null && item != _reorderingElement)
						{
							VisualStateManager.GoToState(item, DesignerItem.DragStatesDraggingTarget, true);
							var compareCol = rowLayouts.IndexOf(_reorderingElement);
							// Past the dragged item's own slot the threshold moves up by one,
							// because that slot will be vacated. For example, with the dragged
							// item at column 0 and newColumn 1, column 1 compares against 2 and
							// gets a left hint, while column 2 gets a right hint.
							var delta = (compareCol != -1 && col > compareCol) ? (newColumn + 1) : newColumn;
							if (col < delta)
							{
								VisualStateManager.GoToState(item, DesignerItem.ReorderHintStatesLeftReorderHint, true);
							}
							else if (col >= delta)
							{
								VisualStateManager.GoToState(item, DesignerItem.ReorderHintStatesRightReorderHint, true);
							}
						}
					}
				}
				else
				{
					foreach (var item in rowLayouts)
					{
						var ctrl = item as Control;
						if (ctrl != null && ctrl != _reorderingElement)
						{
							VisualStateManager.GoToState(ctrl, DesignerItem.DragStatesNotDragging, true);
							if (row < newRow)
							{
								VisualStateManager.GoToState(ctrl, DesignerItem.ReorderHintStatesTopReorderHint, true);
							}
							else if (row >= newRow)
							{
								VisualStateManager.GoToState(ctrl, DesignerItem.ReorderHintStatesBottomReorderHint, true);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns every control, including the dragged one, to the not-dragging state with no
		/// hint.
		/// </summary>
		private static void ClearReorderStates(List<List<UIElement>> rows)
		{
			foreach (var row in rows)
			{
				foreach (var item in row.OfType<Control>())
				{
					VisualStateManager.GoToState(item, DesignerItem.DragStatesNotDragging, true);
					VisualStateManager.GoToState(item, DesignerItem.ReorderHintStatesNoReorderHint, true);
				}
			}
		}
	}
}
