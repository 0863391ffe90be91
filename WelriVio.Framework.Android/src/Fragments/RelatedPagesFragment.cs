/*
 * Lists the page's related pages and runs the command of a tapped entry. Page must be set before
 * OnCreate, which subscribes to the related pages' collection, visibility and enabled events.
 * OnDestroy removes those subscriptions. OnViewCreated installs an empty adapter and fills it from
 * the page. Each collection change refills the adapter, while visibility or enabled changes only
 * redraw the rows.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WelriVio.Framework.UI.Adapters;
using WelriVio.Framework.UI.Commands;
using WelriVio.Framework.UI.Pages;
using WelriVio.Framework.UI.RelatedPages;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Fragments
{
	/// <summary>
	/// Fragment implementation related pages/actions.
	/// </summary>
	public class RelatedPagesFragment : ListFragment
	{
		/// <summary>
		/// Gets or sets the page.
		/// </summary>
		public ElementPage Page { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="RelatedPagesFragment"/> class.
		/// </summary>
		public RelatedPagesFragment()
		{
			// Nothing to do here...
		}

		/// <inheritdoc />
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Keeps this instance and its subscriptions across activity recreation.
			RetainInstance = true;

			// If Page is assigned only after OnCreate, no subscriptions are made and the list is
			// only filled when the view is created.
			if (Page != null)
			{
				Page.RelatedPages.Items.CollectionChanged += Items_CollectionChanged;
				Page.RelatedPages.VisibilityChanged += Commands_VisibilityChanged;
				Page.RelatedPages.EnabledChanged += Commands_EnabledChanged;
			}
		}

		private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			UpdateRelatedPagesList();
		}

		/// <inheritdoc />
		public override void OnDestroy()
		{
			if (Page != null)
			{
				Page.RelatedPages.Items.CollectionChanged -= Items_CollectionChanged;
				Page.RelatedPages.VisibilityChanged -= Commands_VisibilityChanged;
				Page.RelatedPages.EnabledChanged -= Commands_EnabledChanged;
			}

			base.OnDestroy();
		}

		private void Commands_EnabledChanged(object sender, CommandEnabledChangedEventArgs e)
		{
			ListView?.InvalidateViews();
		}

		private void Commands_VisibilityChanged(object sender, System.EventArgs e)
		{
			ListView?.InvalidateViews();
		}

		private void UpdateRelatedPagesList()
		{
			// ListAdapter is null until OnViewCreated, so collection changes that arrive earlier
			// do nothing because of the null-conditional calls.
			var adapter = (CommandItemsAdapter<RelatedPage>)ListAdapter;
			// Rebuilds the list by clearing it and adding every item again, so the rows follow the
			// order of Items.
			adapter?.Clear();
			if (Page != null)
			{
				adapter?.AddAll(Page.RelatedPages.Items);
			}
			adapter?.NotifyDataSetChanged();
			ListView?.InvalidateViews();
		}

		/// <inheritdoc />
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Starts empty. UpdateRelatedPagesList fills it right after.
			var adapter = new CommandItemsAdapter<RelatedPage>(Activity, Android.Resource.Layout.SimpleListItem1, Android.Resource.Id.Text1, new List<RelatedPage>(), null);
			ListAdapter = adapter;

			ListView.ItemClick += ListView_ItemClick;

			UpdateRelatedPagesList();
		}

		private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// The clicked position is used as an index into Items, which matches the adapter's
			// order.
			var item = Page?.RelatedPages.Items.ElementAt(e.Position);

			// Only an enabled CommandItem whose command can execute runs. Other items are ignored.
			if (item is CommandItem commandItem && commandItem.IsEnabled && commandItem.Command.CanExecute(null))
			{
				commandItem.Command.Execute(null);
			}
		}
	}
}
