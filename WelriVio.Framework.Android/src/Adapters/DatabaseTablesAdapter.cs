/*
 * Shows a list of table rows, each a map from column name to value, in a RecyclerView, one item
 * per row. The caller sets ColumnCount, and GetItemViewType compares it with a maximum that
 * depends on orientation to pick a regular or compact layout; every position gets the same type.
 * OnCreateViewHolder inflates the matching layout and hands the click action to the holder.
 * OnBindViewHolder resets the holder, shades odd rows and adds the row's cells in key order.
 */
using Android.Graphics;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.Framework.UI.Adapters
{
   public class DatabaseTablesAdapter : RecyclerView.Adapter, IParcelable
   {
      private readonly int _maxPortraitColumnCount;
      private readonly int _maxLandscapeColumnCount;

      #region Properties

      /// <summary>
      /// Assigning Rows replaces the list and refreshes the whole view; changing the list in place
      /// does not notify the adapter.
      /// </summary>
      private List<SortedDictionary<string, string>> _rows = new List<SortedDictionary<string, string>>();
      public List<SortedDictionary<string, string>> Rows
      {
         get { return _rows; }
         set
         {
            _rows = value;
            NotifyDataSetChanged();
         }
      }

      /// <summary>
      /// This is copied into each holder only when the holder is created, so a new value does not
      /// reach holders that already exist.
      /// </summary>
      public Action<int> ViewHolderOnClickAction { get; set; }
      public int ColumnCount { get; set; }

      public override int ItemCount => Rows.Count;

      #endregion

      public DatabaseTablesAdapter(int maxPortraitColumnCount = 3, int maxLandscapeColumnCount = 5)
      {
         _maxPortraitColumnCount = maxPortraitColumnCount;
         _maxLandscapeColumnCount = maxLandscapeColumnCount;
      }

      public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
      {
         var viewHolder = (DatabaseTablesBaseViewHolder)holder;
         // Recycled holders still carry the views of their previous row, so they are cleared
         // before any cell is added.
         viewHolder.PrepareForReuse();

         // Odd positions (1, 3, 5, ...) get the light gray background through SetBackgroundColor.
         if (position % 2 == 1)
         {
            viewHolder.SetBackgroundColor(Color.LightGray);
         }

         var row = Rows.ElementAt(position);

         // A null row leaves the holder empty after the reset.
         if (row != null)
         {
            // A SortedDictionary enumerates in key order, so cells appear sorted by column name
            // and not in insertion order.
            foreach (var cell in row)
            {
               viewHolder.AddNewRow(cell.Key, cell.Value);
            }
         }
      }

      public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
      {
         DatabaseTablesBaseViewHolder vh;
         if (viewType == (int)ViewTypes.RegularViewType)
         {
            var regularLayout = (Android.Widget.LinearLayout)Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.DatabaseTablesRegularLayout, parent, false);
            vh = new DatabaseTablesRegularViewHolder(regularLayout);
         }
         else
         {
            var rowLayout = (Android.Widget.LinearLayout)Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.DatabaseTablesCompactLayout, parent, false);
            vh = new DatabaseTablesCompactViewHolder(rowLayout);
         }

         vh.OnClickAction = ViewHolderOnClickAction;

         return vh;
      }

      public override int GetItemViewType(int position)
      {
         // With the defaults (3 portrait, 5 landscape), a ColumnCount of 4 gives the compact type
         // in portrait and the regular type in landscape.
         var maxColumnCount = DeviceInfo.Orientation == Orientation.Portrait ? _maxPortraitColumnCount : _maxLandscapeColumnCount;

         if (ColumnCount <= maxColumnCount)
         {
            return (int)ViewTypes.RegularViewType;
         }

         return (int)ViewTypes.CompactViewType;
      }

      public int DescribeContents()
      {
         return 0;
      }

      public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
      {
         // Rows are written only when the flags are not None.
         if (flags != ParcelableWriteFlags.None)
         {
            dest.WriteList(Rows);
         }
      }

      /// <summary>
      /// These values are the integers passed as viewType from GetItemViewType to
      /// OnCreateViewHolder.
      /// </summary>
      private enum ViewTypes
      {
         RegularViewType = 0,
         CompactViewType = 1
      }
   }
}
