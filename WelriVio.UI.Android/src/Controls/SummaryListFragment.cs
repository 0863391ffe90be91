using System;
using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Filters;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using WelriVio.UI.Properties;
using WelriVio.Utility;

using static Android.Views.View;

namespace WelriVio.UI.Controls
{
   /// <summary>
   /// The base class to use for adds a summary list <see cref="ListData"/> created from <typeparamref name="TListData"/> and <typeparamref name="TSummary"/>. The summary object for each row is created from the <see cref="SummaryDef"/> property.
   /// </summary>
   /// <typeparam name="TListData">The type of the listData <see langword="object"/> to create and add the <see cref="ListData"/></typeparam>
   /// <typeparam name="TSummary">The type of the summary with the list</typeparam>
   public class SummaryListFragment<TListData, TSummary> : SummaryListFragment<TSummary> where TListData : ListDataBase<TSummary> where TSummary : class
   {
      /// <summary>
      /// It contains always the current ListItem index even after deactivating the fragment
      /// </summary>
      private int _currentListItemIndex;

      internal new ListImplementation<TListData, TSummary> ListImplementation
      {
         get { return (ListImplementation<TListData, TSummary>)base.ListImplementation; }
      }

      /// <summary>
      /// It allows the derived classes to call the internal constructor
      /// </summary>
      internal SummaryListFragment(ListImplementation<TListData, TSummary> listImplementation) : base(listImplementation)
      {
      }

      protected SummaryListFragment() : this(new ListImplementation<TListData, TSummary>()) { }

      /// <summary>
      /// Gets or sets the default list data object. The object type is based on the <see cref="TListData"/> type argument of <see cref="SummaryListFragment{TListData, TSummary}"/> class.
      /// </summary>
      /// <value>The list data to add the <see cref="ListView"/> for.</value>    

      public TListData ListData
      {
         get { return ListImplementation.ListData; }
         set
         {
            // Detaches from the old list data before replacing it, so a discarded object no longer
            // drives this fragment.
            if (ListImplementation.ListData != null)
            {
               ListImplementation.ListData.PropertyChanged -= ListData_PropertyChanged;
            }

            ListImplementation.ListData = value;

            if (ListImplementation.ListData != null)
            {
               ListImplementation.ListData.PropertyChanged += ListData_PropertyChanged;
            }
         }
      }



      /// <summary>
      /// Here we can hide or show the spinner like upper bar 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void ListData_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only a change of IsUpdating jumps the list back to the saved index.
         if (e.PropertyName == nameof(ListImplementation.ListData.IsUpdating))
         {
            ListView?.SetSelection(_currentListItemIndex);
            ProgressBar.Visibility = ListData.IsUpdating ? ViewStates.Visible : ViewStates.Gone;
         }
      }


      /// <summary>
      /// Restore the saved ListView position
      /// </summary>
      /// <param name="savedInstanceState"></param>
      public override void OnCreate(Bundle savedInstanceState)
      {
         base.OnCreate(savedInstanceState);
         if (savedInstanceState != null)
         {
            // Default 0 when the key is absent, so the list starts at the top.
            _currentListItemIndex = savedInstanceState.GetInt("CurrentListItem");
         }
      }

      /// <summary>
      /// Save the current ListView position after the fragment lost the focus
      /// </summary>
      /// <param name="outState"></param>
      public override void OnSaveInstanceState(Bundle outState)
      {
         // Reads ListView only when the list view is created; otherwise the last known index is saved.
         // Kept in the field too, so the position is also restored while the fragment instance
         // survives without a new OnCreate.
         if (ListView != null)
         {
            _currentListItemIndex = ListView.FirstVisiblePosition;
         }
         outState.PutInt("CurrentListItem", _currentListItemIndex);
         base.OnSaveInstanceState(outState);
      }

      /// <summary>
      /// Filter allows the developers to remove/show the list items. 
      /// </summary> 
      public FilterManager<TSummary> FilterManager => ListImplementation.FilterManager;


      public ViewableCollection<TSummary> Items => ListImplementation.Items;

   }

   /// <summary>
   /// The base class to use for adds a summary list added to the fragment.
   /// 
   /// The <see cref="SummaryDef"/> is obtained from the <see cref="ISummaryDefController"/> passed to the <see cref="Initialize"/> method.
   /// </summary>
   /// <typeparam name="T">The summary type to add the <see cref="ListView"/> for.</typeparam>
   public class SummaryListFragment<T> : ListFragment<T> where T : class
   {
      private ISummaryDefController _summaryDefController;
      private SummaryListAdapter<T> _adapter;
      private string _layoutName;

      /// <summary>
      /// The <see cref="SummaryDef"/> used for the <see cref="ListFragment{T}"/> created via the <see cref="Initialize"/> method.
      /// </summary>
      public SummaryDef SummaryDef { get; private set; }

      internal SummaryListFragment(ListImplementation<T> listImplementation) : base(listImplementation)
      {
         // Needed for the options menu callbacks below to be called at all.
         this.HasOptionsMenu = true;
      }

      protected SummaryListFragment() : this(new ListImplementation<T>()) { }

      /// <summary>
      /// Initializes by setting up the <see cref="ListView"/>.
      /// </summary>
      /// <param name="summaryDefController">Summary controller</param>
      /// <param name="layoutName">Summary def name</param>
      protected void Initialize(ISummaryDefController summaryDefController, string layoutName = null)
      {
         // Must run before the fragment is used: UpdateLayout and OpenSummaryDefDesigner use the
         // controller and adapter set here.
         _summaryDefController = summaryDefController;
         this.IsDesignAllowed = _summaryDefController.IsDesignerAllowed;

         // The variant is updated before the def is fetched, so the def returned matches the
         // current variant.
         summaryDefController.UpdateSummaryDefVariant(typeof(T), layoutName);
         this.SummaryDef  = summaryDefController.GetSummaryDef(typeof(T), layoutName);
         _layoutName = layoutName;

         _adapter = new SummaryListAdapter<T>();
         _adapter.SummaryDef = this.SummaryDef;
         this.Adapter = _adapter;
      }


      protected virtual void UpdateLayout(WelriVio.Utility.Orientation? desiredOrientation = null)
      {
         // Does nothing before Initialize has created the adapter with a def.
         if (_adapter?.SummaryDef != null)
         {
            _summaryDefController.UpdateSummaryDefVariant(typeof(T), _layoutName, desiredOrientation);
         }
      }


      /// <summary>
      /// You should call this method when your <see cref="ListFragment"/> has an options menu that you would like to add to.
      /// </summary>
      /// <param name="menu">The options menu to add to. You should receive this object from <see cref="ListFragment.OnCreateOptionsMenu(IMenu, MenuInflater)"/>.</param>
      /// <param name="inflater">The inflater to use for adding the menu. You should receive this object from <see cref="ListFragment.OnCreateOptionsMenu(IMenu, MenuInflater)"/>.</param>
      public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
      {
          // Needs the activity to have a support action bar, whose themed context builds the menu
          // items.
          ListImplementation.OnCreateOptionsMenu(menu, Activity.SupportActionBar.ThemedContext);
      }



      /// <summary>
      /// You should call this method when your <see cref="ListFragment"/> has an options menu that you would like to update.
      /// </summary>
      /// <param name="menu">The menu to update.</param>
      public override void OnPrepareOptionsMenu(IMenu menu)
      {
          ListImplementation.OnPrepareOptionsMenu(menu);
      }


      /// <summary>
      /// You should call this method when your <see cref="ListFragment"/> has an options menu that you have added to that you would like to receive events for. 
      /// </summary>
      /// <param name="item">The selected item. You should receive this object from <see cref="ListFragment.OnOptionsItemSelected(IMenuItem)"/>.</param>
      /// <returns>True if the call handled the menu action, false if the menu action was not found.</returns>
      public override bool OnOptionsItemSelected(IMenuItem item)
      {
         return ListImplementation.OnOptionsItemSelected(item);
      }


      /// <summary>
      /// async void: an exception from the designer is not returned to the caller.
      /// </summary>
      protected override async void OnDesignClicked()
      {
        
            await OpenSummaryDefDesigner();
        
      }

      /// <summary>
      /// Open the current <see cref="SummaryDef"/> in the designer for this instance.
      /// </summary>
      protected virtual async System.Threading.Tasks.Task<bool> OpenSummaryDefDesigner()
      {
         // Returns false without opening the designer when no def is set, since && stops before
         // the await.
         return _adapter?.SummaryDef != null && await _summaryDefController.OpenSummaryDefDesigner(typeof(T), _layoutName, null);
      }

      /// <summary>
      /// Represents the filter that is used to filter a list.
      /// </summary>
      public class Filter : UI.Filters.Filter<T>
      {
         /// <summary>
         /// Construct a new instance
         /// </summary>
         /// <param name="label">The label to use for the filter UI</param>
         /// <param name="predicate">The predicate that decides which items pass the filter</param>
         public Filter(string label, Predicate<T> predicate) : base(label, predicate) { }
      }

   }
}
