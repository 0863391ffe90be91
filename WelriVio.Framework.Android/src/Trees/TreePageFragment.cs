/*
 * Fragment that hosts a TreePage. The page's content is shown in a child MetadataPageFragment, and
 * its title in a header installed as the activity's custom title view; tapping the header opens
 * the tree dialog. A Tree is built from the page's root node and kept until the page raises
 * ClearTreeDataSource. Page subscriptions are made in the constructor, while the view-bound fields
 * are set in OnViewCreated and cleared in OnDestroyView, which is why page events check them for
 * null.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using static Android.Content.Res.Resources;
using INavigatedTo = WelriVio.UI.Navigation.INavigatedTo;

namespace WelriVio.Framework.UI.Trees
{
	public sealed class TreePageFragment : UmaFragment, INavigatedTo
	{
		private readonly TreePage _page;
		private MetadataPageFragment _pageDisplay;
		private TreePageHeader _header;
		private Tree _tree;

		/// <summary>
		/// The parameterless constructor falls back to a TreePage from the Resolver.
		/// </summary>
		public TreePageFragment() : this(null) { }

		public TreePageFragment(TreePage page)
		{
			// The instance is retained across configuration changes, so the page, its
			// subscriptions and the Tree survive while the views are recreated.
			RetainInstance = true;
			_page = page ?? Resolver.Resolve<TreePage>();
			_page.PropertyChanged += Page_PropertyChanged;
			_page.ClearTreeDataSource += ClearTreeDataSource;
			_page.RootNodeChanged += RootNodeChanged;
		}

		private void ClearTreeDataSource(object sender, System.EventArgs e)
		{
			// Dropping the Tree lets the next RootNodeChanged build a fresh one, since a Tree is
			// only built when _tree is null.
			_page.ClearLastVisibleNodeIds();
			_tree = null;
		}

		private async void RootNodeChanged(object sender, System.EventArgs e)
		{
			// An existing Tree is kept. Only the first root node after a clear builds a new one.
			if (_tree == null && _page.RootNode != null)
			{
				_tree = new Tree(_page.RootNode);
				// Only an InitializedRootNode marked as the initial load may open the selector or
				// run the filtered load.
				if (e is TreePage.InitializedRootNode initializedRootNode && initializedRootNode.InitialLoad)
				{
					if (_page.OpenSelector)
					{
						TreeDialog.Show(_page, _tree);
					}
					if (initializedRootNode.WithFilter)
					{
						await TreePage.LoadNodesAndPageWithFilter(_page, _tree);
					}
				}
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Framework.Resource.Layout.TreePageFragment, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var pageDisplay = (MetadataPageFragment)ChildFragmentManager.FindFragmentById(Framework.Resource.Id.TreePageFragment_Page);
			// The page is shown only when the child fragment instance has changed, so the same
			// fragment is not given the page again.
			if (pageDisplay != _pageDisplay)
			{
				_pageDisplay = pageDisplay;
				_pageDisplay.ShowPage(_page.ContentPage);
			}

			_header = new TreePageHeader(Context)
			{
				LayoutParameters = new AndroidX.AppCompat.Widget.Toolbar.LayoutParams(
					AndroidX.AppCompat.Widget.Toolbar.LayoutParams.WrapContent,
					AndroidX.AppCompat.Widget.Toolbar.LayoutParams.MatchParent)
			};
			_header.Click += TitleView_Click;
			_header.Title = _page.Title;
			Activity.TitleCustomView = _header;
		}

		private void TitleView_Click(object sender, System.EventArgs e)
		{
			TreeDialog.Show(_page, _tree);
		}

		public override void OnDestroyView()
		{
			_pageDisplay = null;
			// Clears the title view only if it is still this fragment's header.
			if (Activity.TitleCustomView == _header)
			{
				Activity.TitleCustomView = null;
			}
			_header.Click -= TitleView_Click;
			_header = null;
			base.OnDestroyView();
		}

		private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(TreePage.Title) && _header != null)
			{
				_header.Title = _page.Title;
			}
			if (e.PropertyName == nameof(TreePage.ContentPage) && _pageDisplay != null)
			{
				_pageDisplay.ShowPage(_page.ContentPage);
			}
		}

		public override void OnDestroy()
		{
			if (_page != null)
			{
				_page.PropertyChanged -= Page_PropertyChanged;
			}
			base.OnDestroy();
		}

		public void OnNavigatedTo(NavigatedToArgs args)
		{
			// Refresh navigations are not forwarded to the page.
			if (args.NavigationMode != NavigationMode.Refresh)
			{
				_page.OnNavigatedTo(args);
			}
		}
	}
}
