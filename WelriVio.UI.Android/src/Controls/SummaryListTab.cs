using System.ComponentModel;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Filters;
using WelriVio.UI.Lists;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using static Android.Views.View;

namespace WelriVio.UI.Controls
{
   /// <summary>
   /// Tab counterpart of SummaryListFragment with list data, filters and a kept scroll position.
   /// </summary>
   public class SummaryListTab<TListData,TSummary>: SummaryListTab<TSummary> where TListData : ListDataBase<TSummary> where TSummary : class
   {
      private ListImplementation<TListData, TSummary> _listImplementation;
      /// <summary>
      /// It contains always the current ListItem index even after deactivating the fragment
      /// </summary>
      private int _currentListItemIndex;  

      internal SummaryListTab(ListImplementation<TListData, TSummary> listImplementation) : base(listImplementation)
      {
         // Held as its own typed reference instead of casting the base list implementation on each
         // use.
         _listImplementation = listImplementation;
      }

      protected SummaryListTab() : this(new ListImplementation<TListData, TSummary>()) { }

      /// <summary>
      /// Gets or sets the default list data object. The object type is based on the <see cref="TListData"/> type argument of <see cref="SummaryListTab{TListData, TSummary}"/> class.
      /// </summary>
      /// <value>The list data to add the <see cref="ListView"/> for.</value>    

      public TListData ListData
      {
         get { return _listImplementation.ListData; }
         set
         {
            if (_listImplementation.ListData != null)
            {
               _listImplementation.ListData.PropertyChanged -= ListData_PropertyChanged;
            }

            _listImplementation.ListData = value;

            if (_listImplementation.ListData != null)
            {
               _listImplementation.ListData.PropertyChanged += ListData_PropertyChanged;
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
         // Only a change of IsUpdating scrolls back to the stored index, before the progress bar is
         // updated.
         if (e.PropertyName == nameof(_listImplementation.ListData.IsUpdating))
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

         if(savedInstanceState != null)
         {
            _currentListItemIndex = savedInstanceState.GetInt("CurrentListItem");
         }
      }

      /// <summary>
      /// Save the current ListView position after the fragment lost the focus
      /// </summary>
      /// <param name="outState"></param>
      public override void OnSaveInstanceState(Bundle outState)
      {
         // With no list view the old index is kept but nothing is written, so a later restore
         // starts at 0.
         if (ListView != null)
         {
            outState.PutInt("CurrentListItem", ListView.FirstVisiblePosition);
            _currentListItemIndex = ListView.FirstVisiblePosition;
         }
         base.OnSaveInstanceState(outState);
      }


      /// <summary>
      /// Filter allows the developers to remove/show the list items. 
      /// </summary> 
      public FilterManager<TSummary> FilterManager => _listImplementation.FilterManager;


      public Utility.ViewableCollection<TSummary> Items => _listImplementation.Items;

   }

}
