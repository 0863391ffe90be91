/*
 * Hosts a single child fragment that shows one metadata-driven page, picking the fragment class
 * from the page's classification. IMetadata arrives through Initialize when the resolver builds up
 * the instance. On New or Refresh navigation, the classification comes from the navigation
 * parameter and the metadata, and a fragment is created without a page. The navigation is then
 * forwarded to the current child. ShowPage builds a fragment from a given page instead.
 * ShowFragment swaps the child in the content container and tracks it in _fragment, and later
 * calls compare against that field.
 */
using Android.Views;
using Android.OS;
using WelriVio.UI.Controls;
using WelriVio.UI.Navigation;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Trees;
using WelriVio.Framework.UI.Attachments;
using WelriVio.Framework.UI.Commands;
using WelriVio.Metadata;
using WelriVio.Framework.UI.Fragments;
using WelriVio.Framework.UI.DynamicAssistants;

namespace WelriVio.Framework.UI.Pages
{
   public sealed class MetadataPageFragment : UmaFragment, INavigatedTo
   {
      private UmaFragment _fragment;
      private IMetadata _metadata;

      #region Initialization

      public MetadataPageFragment()
      {
         // Initialize is the injection method, so _metadata is set here, before any navigation
         // call needs it.
         Resolver.BuildUp(this);
      }

      [Unity.InjectionMethod]
      public void Initialize(IMetadata metadata)
      {
         _metadata = metadata;
      }

      #endregion

      #region Public Methods

      public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
      {
         return inflater.Inflate(Resource.Layout.ContainerLayout, container, false);
      }

      public override void OnViewCreated(View view, Bundle savedInstanceState)
      {
         base.OnViewCreated(view, savedInstanceState);

         // Picks up a child already attached to the content container, if any, so ShowFragment
         // compares against it.
         _fragment = (UmaFragment)ChildFragmentManager.FindFragmentById(Resource.Id.ContainerLayout_Content);
      }

      public override void OnDestroyView()
      {
         // Cleared with the view so a detached child is not kept or reused later.
         _fragment = null;
         base.OnDestroyView();
      }

      public void OnNavigatedTo(NavigatedToArgs args)
      {
         // Other navigation modes keep the current child and only forward the args. In this path
         // the created fragment receives a null page.
         if (args.NavigationMode == NavigationMode.New || args.NavigationMode == NavigationMode.Refresh)
         {
            var page = CreatePageFragment(NavigationParameter.FromNavigationParameter<MetadataPageNavParam>(args.Parameter).GetPageClassification(_metadata), null);
            ShowFragment(page);
         }

         // Forwarding comes after ShowFragment, so the newly chosen child receives the args rather
         // than the one it replaced.
         if (_fragment is INavigatedTo navigatedTo)
         {
            navigatedTo.OnNavigatedTo(args);
         }
      }

      public void ShowPage(PageBase page)
      {
         // A null page yields a null fragment, which removes the current child. Classification
         // must have a value, or .Value throws.
         var fragment = (page == null) ? null : CreatePageFragment(page.Classification.Value, page);

         ShowFragment(fragment);
      }

      #endregion

      #region Private Methods

      private static UmaFragment CreatePageFragment(PageClassification classification, PageBase page)
      {
         UmaFragment fragment;

         // The page is cast to the type each classification expects, so a mismatched page throws
         // InvalidCastException; a null page casts without error. Unknown classifications return
         // null, which ShowFragment treats as removal.
         switch (classification)
         {
            case PageClassification.Detail:
               fragment = new DetailPageFragment((ElementPage)page);
               break;
            case PageClassification.CommandPage:
               fragment = new CommandPageFragment((ElementPage)page);
               break;
            case PageClassification.Assistant:
               fragment = new AssistantPageFragment((AssistantPage)page);
               break;
            case PageClassification.DynamicAssistant:
               fragment = new DynamicAssistantPageFragment((DynamicAssistantPage)page);
               break;
            case PageClassification.Tree:
               fragment = new TreePageFragment((TreePage)page);
               break;
            case PageClassification.Workflow:
               fragment = new WorkflowFragment((WorkflowPage)page);
               break;
            case PageClassification.MediaList:
               fragment = new MediaListFragment((MediaListPage)page);
               break;
            case PageClassification.MediaDetail:
               fragment = new MediaDetailsFragment((MediaDetailPage)page);
               break;
            case PageClassification.DocumentList:
               fragment = new DocumentListFragment((DocumentListPage)page);
               break;
            case PageClassification.DocumentDetail:
               fragment = new DocumentDetailsFragment((DocumentDetailPage)page);
               break;
            default:
               fragment = null;
               break;
         }

         return fragment;
      }

      private void ShowFragment(UmaFragment fragment)
      {
         // Each call to CreatePageFragment makes a new instance, so this mostly skips the case
         // where both the new and current fragment are null.
         if (fragment == _fragment)
         {
            return;
         }

         var transaction = ChildFragmentManager.BeginTransaction();

         if (fragment == null)
         {
            // _fragment is non-null here because the null-to-null case returned above.
            transaction.Remove(_fragment);
         }
         else
         {
            transaction.Replace(Resource.Id.ContainerLayout_Content, fragment);
         }

         transaction.Commit();

         // The requested fragment is recorded right after the commit, so the next call compares
         // against it.
         _fragment = fragment;
      }

      #endregion
   }
}
