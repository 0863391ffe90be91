/*
 * Lets the recycler list take its filter manager, items, title selector and section selector from
 * one list-data object; each new ListData value pushes those four into the base properties, and
 * search text passes through to it.
 */
using Android.Views;
using WelriVio.UI.Controls;
using WelriVio.UI.Lists;
using Filter = Android.Widget.Filter;
using Android.Content;
using Android.Widget;
using Filterable = Android.Widget.IFilterable;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;
using WelriVio.UI.Helpers;
using Android.Animation;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using AndroidX.RecyclerView.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Activity = Android.App.Activity;
using AttributeSet = Android.Util.IAttributeSet;
using WelriVio.UI;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
	public class RecyclerListImplementation<TListData, T> : RecyclerListImplementation<T>
		where TListData : ListDataBase<T>
		where T : class
	{
		TListData _listData;
		public TListData ListData
		{
			get => _listData;
			set
			{
				// Reassigning the same instance does nothing.
				if (_listData != value)
				{
					_listData = value;
					OnListDataChanged();
				}
			}
		}

		void OnListDataChanged()
		{
			// When ListData is null, every ?. yields null, clearing all four base properties.
			FilterManager = ListData?.FilterManager;
			Items = ListData?.Items;
			ItemTitleSelector = ListData?.TitleSelector;
			SectionSelector = ListData?.SectionSelector;
		}

		public override string SearchText
		{
			// ListData must be set before SearchText is used.
			get => ListData.SearchTermInput;
			set => ListData.SearchTermInput = value;
		}
	}
}
