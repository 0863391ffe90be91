/*
 * Backs a multi-select picker. The constructor copies the passed items into SelectableItems and
 * then into the base list's Items. It seeds SelectedItems with only those passed selections that
 * are ISelectableItem. It also hooks the base SelectedItemChanged event so that CanAccept is
 * re-announced. Filtering is left to the base class, which calls OnMatchSearchTerm for each item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;

namespace WelriVio.UI.Lists
{
	internal class ItemMultiSelectorListData : ListDataBase<ISelectableItem>
	{
		public ItemMultiSelectorListData( IEnumerable items, IEnumerable selectedItems, bool isRequired ) : base(null)
		{
			ListData = this;
			this.SelectedItemChanged += ListData_SelectedItemChanged;
			// Selection starts with the selectable items that were passed in.
			SelectedItems = selectedItems?.OfType<ISelectableItem>().ToList() ?? new List<ISelectableItem>();

			SelectableItems = new ObservableCollection<ISelectableItem>( );

			IsRequired = isRequired;

			foreach ( var item in items )
			{
				SelectableItems.Add( item as ISelectableItem );
			}

			foreach ( var item in SelectableItems )
			{
				Items.Add(item);
			}
		}

		public List<ISelectableItem> SelectedItems { get; set; }
		public bool IsRequired { get; set; }
		public ObservableCollection<ISelectableItem> SelectableItems { get; private set; }
        public ItemMultiSelectorListData ListData { get; }
        /// <summary>
        /// True when selection is optional or at least one item is chosen; for example, IsRequired
        /// with an empty SelectedItems gives false.
        /// </summary>
        public bool CanAccept { get { return !this.IsRequired || this.SelectedItems.Any(); } }
		protected override bool OnMatchSearchTerm( ISelectableItem item )
		{
			// Case-insensitive substring match on Label, so SearchTerm "ab" matches "Cab"; a null
			// Label never matches.
			return item.Label != null && item.Label.ToLower().Contains( this.SearchTerm.ToLower() );
		}

		public string Title
		{
			get => _title;
			set
			{
				if ( _title != value )
				{
					_title = value;

					OnPropertyChanged( () => Title );
				}
			}
		}
		string _title;

		private void ListData_SelectedItemChanged( object sender, EventArgs e )
		{
			OnPropertyChanged( () => CanAccept );
		}
	}
}
