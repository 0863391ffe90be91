/*
 * Lets the user build a summary definition by clicking candidate items, which are shown in groups
 * and hidden once added. OnSummaryDefChanged groups the definition's DesignerItems into
 * DisplayGroup objects, each holding a filtered, name-sorted collection, and binds them to the
 * list through a grouped CollectionViewSource. When the definition's Items change, every group
 * re-applies its filter, and the list source is cleared when nothing remains or rebuilt when items
 * reappear. ShowAsync uses the first variant, caps examples at 25, awaits the dialog, then clears
 * both properties, which detaches the collection handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Navigation;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Summaries
{
	public sealed partial class SummaryDefDesignerDialog : Dialog
	{
		/// <summary>
		/// One group header with its candidate items; the filter hides any item already in the
		/// SummaryDef's Items, so the list offers only items that can still be added.
		/// </summary>
		private sealed class DisplayGroup
		{
			public ItemGroup Group { get; private set; }
			public ViewableCollection<SummaryDefItem> Items { get; private set; }
			public SummaryDef SummaryDef { get; private set; }

			public DisplayGroup(SummaryDef summaryDef, ItemGroup group, IEnumerable<SummaryDefItem> items)
			{
				SummaryDef = summaryDef;

				Group = group;
				Items = new ViewableCollection<SummaryDefItem>();
				Items.Filter = ItemFilter;
				Items.Sort = ItemSort;

				foreach (SummaryDefItem i in items)
				{
					Items.Add(i);
				}
			}

			private bool ItemFilter(SummaryDefItem item)
			{
				// The result depends on the live SummaryDef.Items, so Items_CollectionChanged
				// calls RefreshFilter to re-evaluate it after each change.
				return !SummaryDef.Items.Contains(item);
			}

			private int ItemSort(SummaryDefItem x, SummaryDefItem y)
			{
				// Orders items within a group by Name using the string's culture-sensitive
				// CompareTo.
				return x.Name.CompareTo(y.Name);
			}
		}

		public static readonly DependencyProperty SummaryDefProperty = DependencyProperty.Register("SummaryDef", typeof(SummaryDef), typeof(SummaryDefDesignerDialog), new PropertyMetadata(null, OnSummaryDefChanged));

		public SummaryDef SummaryDef
		{
			get { return (SummaryDef)GetValue(SummaryDefProperty); }
			set { SetValue(SummaryDefProperty, value); }
		}

		private static void OnSummaryDefChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SummaryDefDesignerDialog)d).OnSummaryDefChanged((SummaryDef)e.OldValue, (SummaryDef)e.NewValue);
		}

		private DisplayGroup[] _groupedDetails;

		public static async Task<bool> ShowAsync(ISummaryDefController summaryDefController, IEnumerable<SummaryDef> summaryDefVariants, IEnumerable<object> exampleItems)
		{
			var list = new List<SummaryDef>(summaryDefVariants);

			// An empty variant sequence returns false without showing the dialog.
			if (list != null && list.Any())
			{
				SummaryDef summaryDef = list.First();

				var newDialog = new SummaryDefDesignerDialog();
				newDialog.SummaryDef = summaryDef;
				if (exampleItems != null)
				{
					// Take is lazy, so the capped sequence is enumerated when OnExamplesChanged
					// and the list read it.
					newDialog.Examples = exampleItems.Take(25);
				}

				DialogResult result = await newDialog.ShowAsync();

				newDialog.SummaryDef = null;
				newDialog.Examples = null;

				// Accept closes with Close(null), so this returns true; Cancel calls Dismiss, so
				// this returns false.
				return !(result.Dismissed);
			}

			return false;
		}

		public object Examples
		{
			get { return GetValue(ExamplesProperty); }
			set { SetValue(ExamplesProperty, value); }
		}

		public static readonly DependencyProperty ExamplesProperty = DependencyProperty.Register("Examples", typeof(object), typeof(SummaryDefDesignerDialog), new PropertyMetadata(null, OnExamplesChanged));

		private static void OnExamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((SummaryDefDesignerDialog)d).OnExamplesChanged(e.OldValue, e.NewValue);
		}

		public SummaryDefDesignerDialog()
		{
			InitializeComponent();
		}

		private void OnSummaryDefChanged(SummaryDef oldSummaryDef, SummaryDef newSummaryDef)
		{
			if (oldSummaryDef != null)
			{
				oldSummaryDef.Items.CollectionChanged -= Items_CollectionChanged;
			}

			Designer.SummaryDef = newSummaryDef;
			ExampleList.DataContext = newSummaryDef;

			if (newSummaryDef != null)
			{
				var otherFieldGroup = new ItemGroup(WelriVio.UI.Properties.Resources.Other);
				// Ungrouped items share the single otherFieldGroup instance, so GroupBy puts them
				// together. Groups are ordered by SortOrder, with a null SortOrder treated as
				// Int32.MaxValue and placed last, then by Name; SortOrders 2, null, 1 come out as
				// 1, 2, null.
				_groupedDetails = newSummaryDef.DesignerItems.GroupBy(x => x.Group ?? otherFieldGroup).Select(x => new DisplayGroup(newSummaryDef, x.Key, x)).OrderBy(x => x.Group.SortOrder ?? Int32.MaxValue).ThenBy(x => x.Group.Name).ToArray();

				var groups = new CollectionViewSource();
				groups.IsSourceGrouped = true;
				groups.Source = _groupedDetails;
				// Tells the view to take each group's children from DisplayGroup.Items.
				groups.ItemsPath = new PropertyPath("Items");

				DesignDetailList.ItemsSource = groups.View;

				newSummaryDef.Items.CollectionChanged += Items_CollectionChanged;
			}
			else
			{
				DesignDetailList.ItemsSource = null;
			}
		}

		private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (_groupedDetails != null)
			{
				foreach (DisplayGroup x in _groupedDetails)
				{
					x.Items.RefreshFilter();
				}

				// With every group empty the source is dropped; it is rebuilt only when it was
				// null and some group has items again.
				if (!_groupedDetails.Any(x => x.Items.Count > 0))
				{
					DesignDetailList.ItemsSource = null;
				}
				else if (DesignDetailList.ItemsSource == null)
				{
					var sorted = new CollectionViewSource();
					// In this branch at least one group has items, so this is true.
					sorted.IsSourceGrouped = _groupedDetails.Any(x => x.Items.Count > 0);
					sorted.Source = _groupedDetails;
					sorted.ItemsPath = new PropertyPath("Items");

					DesignDetailList.ItemsSource = sorted.View;
				}
			}
		}

		private void OnExamplesChanged(object oldValue, object newValue)
		{
			System.Collections.IEnumerable list = newValue as System.Collections.IEnumerable;
			// A single non-enumerable value is wrapped in a one-element list so it can still be
			// shown.
			if (list == null && newValue != null)
			{
				list = new List<object>(new object[] { newValue });
			}

			if (list != null && list.Cast<object>().Any())
			{
				ExampleList.ItemsSource = list;
				ExampleList.Visibility = Visibility.Visible;
				ExampleTitle.Visibility = Visibility.Visible;
			}
			else
			{
				ExampleList.ItemsSource = null;
				ExampleList.Visibility = Visibility.Collapsed;
				ExampleTitle.Visibility = Visibility.Collapsed;
			}
		}

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			Close(null);
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Dismiss();
		}

		private void DesignDetailList_ItemClick(object sender, ItemClickEventArgs e)
		{
			SummaryDefItem item = e.ClickedItem as SummaryDefItem;
			// Duplicates are detected by Id, not by reference.
			if (item != null && !SummaryDef.Items.Any(x => x.Id == item.Id))
			{
				int row = 0;
				if (SummaryDef.Items.Any())
				{
					// Appends the item on a new row below the highest existing one; rows 0 and 3
					// give row 4. Adding raises CollectionChanged, which hides the item from the
					// candidate list.
					row = SummaryDef.Items.Max(x => x.Row) + 1;
				}

				item.Row = row;
				item.Column = 0;
				SummaryDef.Items.Add(item);
			}
		}
	}
}
