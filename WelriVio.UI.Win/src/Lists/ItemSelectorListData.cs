/*
 * Backs a single-select picker. The constructor fills the base Items in input order and preselects
 * the item that is the same object as selectedItemValue. CanAccept is re-announced whenever the
 * base reports a selection change.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;

namespace WelriVio.UI.Lists
{
	internal class ItemSelectorListData : ListDataBase<ISelectableItem>
	{
		public ItemSelectorListData( ISummaryDefController summaryDefController, IEnumerable items, object selectedItemValue ) : base( null )
		{
            ListData = this;
            this.SelectedItemChanged += ListData_SelectedItemChanged;
			var rowIdx = 0;
			foreach ( var item in items )
			{
				Items.Insert( rowIdx, item as ISelectableItem );

				rowIdx++;

				// Both sides are typed object, so == compares references: an equal but separately
				// boxed value is not selected, and if the same reference appears twice, the later
				// position wins.
				if ( selectedItemValue == item )
                    SelectedItem = item as ISelectableItem;
			}
		}
        
        public ItemSelectorListData ListData { get; }
        public bool CanAccept { get { return this.SelectedItem != null; } }
        
        private void ListData_SelectedItemChanged( object sender, EventArgs e )
		{
			OnPropertyChanged( () => CanAccept );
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

		protected override bool OnMatchSearchTerm( ISelectableItem item )
		{
			if ( item.Label == null )
				return false;

			if ( !item.Label.ToLower().Contains( this.SearchTerm.ToLower() ) )
				return false;

			return true;
		}
	}
}
