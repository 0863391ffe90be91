/*
 * Shows an ElementPage as a details pane of element fields and an actions pane of related pages,
 * and keeps the toolbar, tabs and activity in step with the page's state. The constructor takes or
 * resolves the page, subscribes to its command, element, property and related-page events, and
 * adds an attachments button and a create action to the action menu. Those handlers recompute the
 * create action's enabled and visible state, the status icon, the title and breadcrumb, and
 * whether tabs and the menu are usable. Both child fragments get the same page when they are
 * created or reattached, and OnDestroy removes the subscriptions.
 */
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Views;
using AndroidX.Fragment.App;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using WelriVio.UI.Helpers;
using AndroidX.Core.Content;
using Android.OS;
using WelriVio.UI.Dialogs;
using WelriVio.AppData;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace WelriVio.Framework.UI.Fragments
{
	/// <summary>
	/// Fragment used to display a <see cref="DetailPage" />.
	/// </summary>
	/// <seealso cref="DetailsActionsFragment{TDetails, TActions}" />
	public sealed class DetailPageFragment : DetailsActionsFragment<ElementPageFragment, RelatedPagesFragment>,
		INavigatedTo,
		IFragmentOnAttachListener
	{
		private ElementPage _page;
		private ActionMenuItem _createAction;
		/// <summary>
		/// Stays false until the first navigation call, so that first call is treated as a new
		/// navigation even when it arrives as Restore.
		/// </summary>
		private bool _hasNavigatedTo;

		/// <summary>
		/// Gets a value indicating whether this instance has a primary element.
		/// </summary>
		public bool HasPrimaryElement => _page?.Elements.PrimaryElement != null;

		/// <summary>
		/// Initializes a new instance of the <see cref="DetailPageFragment"/> class.
		/// </summary>
		public DetailPageFragment() : this(null)
		{
			// Nothing to do here...
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DetailPageFragment"/> class.
		/// </summary>
		/// <param name="page">The page.</param>
		public DetailPageFragment(ElementPage page)
		{
			// The retained instance keeps the page and the subscriptions made below across
			// activity recreation, so they are made once per instance.
			RetainInstance = true;
			// The parameterless constructor passes null, so the page then comes from the resolver.
			PreparePage(page ?? Resolver.Resolve<ElementPage>());
		}

		private void PreparePage(ElementPage page)
		{
			_page = page;
			_page.Commands.VisibilityChanged += PageCommands_VisibilityChanged;
			_page.Commands.EnabledChanged += PageCommands_EnabledChanged;
			_page.Elements.PropertyChanged += Elements_PropertyChanged;
			_page.PropertyChanged += Page_PropertyChanged;
			_page.RelatedPages.PropertyChanged += RelatedPages_PropertyChanged;

			var attachmentsButton = new Attachments.AttachmentsButton(_page.AttachmentCommand)
			{
				ShouldTint = true,
				Order = 2,
				AutomationIdentifier = AutomationIdentifiers.AttachmentsButton
			};

			AddActionMenuItem(attachmentsButton);

			_createAction = new ActionMenuItem(_page.Commands.Create.Text)
			{
				ShowAsAction = ShowAsAction.Always,
				Order = 3,
				Icon = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.ic_add),
				ShouldTint = true,
				TintColor = Resource.Color.WeltadorWhite,
				OnSelected = (_, __) => OnCreateCommand(),
				AutomationIdentifier = AutomationIdentifiers.CreateButton,
			};

			AddActionMenuItem(_createAction);

			// Applies the current command and primary-element state once, because the handlers
			// only react to later changes.
			UpdatePageCommandsEnabledState();
			UpdatePageCommandsVisibility();
			SetStatusIcon(_page.StatusIconObject);
		}

		/// <inheritdoc />
		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			SetBreadcrumbLabel();

			// The listener hands the page to child fragments that the child fragment manager
			// re-attaches, because they are recreated without it; it is added before they are.
			ChildFragmentManager.AddFragmentOnAttachListener(this);
		}

		/// <inheritdoc />
		public override void OnDetach()
		{
			// Removed again on detach, so a retained instance that attaches again leaves the child
			// fragment manager with one listener.
			ChildFragmentManager.RemoveFragmentOnAttachListener(this);
			base.OnDetach();
		}

		/// <inheritdoc />
		public void OnNavigatedTo(NavigatedToArgs args)
		{
			// Example: if the first call is Restore with parameter P, it becomes New with P and
			// the page runs its navigation logic. A later Restore is not passed to the page.
			if (!_hasNavigatedTo && args.NavigationMode == NavigationMode.Restore)
			{
				args = new NavigatedToArgs(NavigationMode.New, args.Parameter);
			}

			if (args.NavigationMode != NavigationMode.Restore)
			{
				_page.OnNavigatedTo(args);
			}

			_hasNavigatedTo = true;
		}

		/// <inheritdoc />
		public override void OnResume()
		{
			base.OnResume();
			// The page is marked active only between OnResume and OnPause.
			_page.IsActive = true;
		}

		/// <inheritdoc />
		public override void OnPause()
		{
			_page.IsActive = false;
			base.OnPause();
		}

		/// <inheritdoc />
		public override void OnDestroy()
		{
			// Detaches the same five handlers that PreparePage attached, so the page stops calling
			// into this destroyed fragment.
			if (_page != null)
			{
				_page.PropertyChanged -= Page_PropertyChanged;
				_page.Commands.VisibilityChanged -= PageCommands_VisibilityChanged;
				_page.Commands.EnabledChanged -= PageCommands_EnabledChanged;
				_page.Elements.PropertyChanged -= Elements_PropertyChanged;
				_page.RelatedPages.PropertyChanged -= RelatedPages_PropertyChanged;
			}

			base.OnDestroy();
		}

		/// <inheritdoc />
		public override NavigationBackResult OnBackPressed()
		{
			// Disallow navigation while the page is still updating.
			if (_page.UpdatingState.IsAnythingUpdating)
			{
				return NavigationBackResult.Handled;
			}

			return base.OnBackPressed();
		}

		private void Page_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ElementPage.StatusIconObject))
			{
				SetStatusIcon(_page.StatusIconObject);
			}
			else if (e.PropertyName == nameof(ElementPage.Title))
			{
				// Skipped while detached. OnAttach sets the breadcrumb label again.
				if (Activity != null)
				{
					Activity.Title = _page.Title;
					SetBreadcrumbLabel();
				}
			}
			else if (e.PropertyName == nameof(ElementPage.HasChanges))
			{
				// While the page has unsaved changes, tab switching and the activity menu are
				// disabled. They are enabled again when HasChanges turns false.
				TabsEnabled = !_page.HasChanges;

				if (Activity != null)
				{
					Activity.ForceDisableMenu = _page.HasChanges;
				}
			}
		}

		private void SetBreadcrumbLabel()
		{
			if (Activity is IBreadcrumbLocation breadcrumbLocation)
			{
				breadcrumbLocation.IsBreadcrumbLocation = true;
				breadcrumbLocation.BreadcrumbLabel = _page?.BreadcrumbLabel;
			}
		}

		private void Elements_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ElementList.PrimaryElement))
			{
				UpdatePageCommandsEnabledState();
				UpdatePageCommandsVisibility();
			}
		}

		private void RelatedPages_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(RelatedPagesList.HasRelatedPages))
			{
				ShowActions = _page.RelatedPages.HasRelatedPages;
			}
		}

		private void PageCommands_EnabledChanged(object sender, Commands.CommandEnabledChangedEventArgs e)
		{
			UpdatePageCommandsEnabledState();
		}

		private void UpdatePageCommandsEnabledState()
		{
			if (_page.Commands?.Create != null)
			{
				// Example: Create is enabled but a primary element exists, so the action is
				// disabled. If Create is null, the enabled flag is left unchanged and
				// UpdatePageCommandsVisibility hides the action.
				_createAction.Enabled = _page.Commands.Create.IsEnabled && !HasPrimaryElement;
			}
		}

		private void PageCommands_VisibilityChanged(object sender, System.EventArgs e)
		{
			UpdatePageCommandsVisibility();
		}

		private void UpdatePageCommandsVisibility()
		{
			// Visible only if a Create command exists, reports itself visible, and there is no
			// primary element.
			_createAction.Visible = _page.Commands?.Create != null && _page.Commands.Create.IsVisible && !HasPrimaryElement;
		}

		/// <inheritdoc />
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// Show the actions drawer only if the page has related pages.
			ShowActions = _page.RelatedPages.HasRelatedPages;
		}

		private async void OnCreateCommand()
		{
			// Selects tab 0 before the command runs.
			SelectedTabIndex = 0;
			await _page.Commands.Create?.ExecuteAsync();
		}

		/// <inheritdoc />
		public void OnAttachFragment(FragmentManager manager, Fragment fragment)
		{
			// Covers child fragments that the child fragment manager reattaches. Newly created
			// ones get the page from OnCreateDetailsFragment and OnCreateActionsFragment.
			if (fragment is ElementPageFragment elements)
			{
				elements.Page = _page;
			}
			else if (fragment is RelatedPagesFragment relatedPages)
			{
				relatedPages.Page = _page;
			}
		}

		/// <inheritdoc />
		protected override ElementPageFragment OnCreateDetailsFragment()
		{
			return new ElementPageFragment
			{
				Page = _page
			};
		}

		/// <inheritdoc />
		protected override RelatedPagesFragment OnCreateActionsFragment()
		{
			return new RelatedPagesFragment
			{
				Page = _page
			};
		}
	}
}
