/*
 * Adapts lookup list data into row views. Summary items become card or summary views, depending on
 * whether the data has a card definition, and the None, unknown and search items become plain
 * TextViews. Row events are sent on as the adapter's events. Only one row at a time is allowed to
 * keep its swipe actions open. Favorite, forget and unfavorite actions change the list data and
 * then refresh the quick-select rows. Section titles, header colors and checked state are chosen
 * by item type.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using AndroidX.Core.Content;
using WelriVio.Localization;
using SR = WelriVio.Framework.Resource;

namespace WelriVio.Framework.UI.Lookups
{
   internal class LookupListAdapter : RecyclerListAdapter<LookupItem>
   {
      readonly LookupListData _listData;

      /// <summary>
      /// The row whose swipe actions are currently shown, so it can be closed when another row
      /// opens its actions.
      /// </summary>
      LookupItemView _previousLookupItemView;

      public event EventHandler<LookupItem> OnItemClicked;
      public event EventHandler<int> OnItemLongPressed;
      public event EventHandler<bool> OnItemActionVisibilityChanged;

      public LookupListAdapter(LookupListData listData)
      {
         _listData = listData;
      }

      public bool IsSummaryItem(LookupItem item)
      {
         // Three items are excluded from summary rendering: LookupItem.None, the data's unknown
         // item and its search item. Everything else gets a summary row.
         return item != LookupItem.None && item != _listData.UnknownItem && item != _listData.SearchItem;
      }

      public override View GetItemView(LookupItem item, View convertView, ViewGroup parent, int itemPosition)
      {
         if (IsSummaryItem(item))
         {
            LookupItemView lookupItemView;
            var newItem = false;

            if (_listData.ItemCardDef != null)
            {
               // A recycled view is reused only if it is the right class. Otherwise a new one is
               // created and flagged so that handlers are attached once.
               if (convertView == null || !(convertView is CardLookupItemView))
               {
                  convertView = new CardLookupItemView(parent.Context);
                  newItem = true;
               }

               var cardView = (CardLookupItemView)convertView;
               cardView.CardDef = _listData.ItemCardDef;
               lookupItemView = cardView;
            }
            else
            {
               if (convertView == null || !(convertView is SummaryLookupItemView))
               {
                  convertView = new SummaryLookupItemView(parent.Context);
                  newItem = true;
               }

               var summaryItemView = (SummaryLookupItemView)convertView;
               summaryItemView.SummaryDef = _listData.ItemSummaryDef;
               lookupItemView = summaryItemView;
            }

            // Handlers are attached only to newly created views, so recycled views do not pile up
            // duplicate subscriptions.
            if (newItem)
            {
               lookupItemView.OnItemClicked += ItemView_OnItemClicked;
               // These add the adapter's event delegates as they stand now. Handlers subscribed to
               // the adapter later are not reached through views created before that.
               lookupItemView.OnItemLongPressed += OnItemLongPressed;
               lookupItemView.OnIsActionVisibleChanged += OnItemActionVisibilityChanged;
               lookupItemView.OnIsActionVisibleChanged += ItemView_OnIsActionVisibleChanged;
               lookupItemView.OnItemActionClicked += PerformItemAction;
            }

            // Position and item are reassigned on every bind, because a recycled view may have
            // shown a different row.
            lookupItemView.ItemPosition = itemPosition;
            lookupItemView.LookupItem = item;

            return lookupItemView;
         }
         else if (convertView == null || !(convertView is TextView))
         {
            // The theme wrapper and style attribute give these non-summary rows their look. The
            // click handler is attached only when the view is created.
            convertView = new TextView(new ContextThemeWrapper(parent.Context, SR.Style.Theme_Weltador_Base), null, SR.Attribute.lookupNonSummaryItemStyle);
            ((TextView)convertView).Click += ItemView_OnItemClicked;
         }

         var textView = (TextView)convertView;
         // No_matches shows the localized "None" in bold black, and Item shows its own text. Every
         // other type is treated as the add-new row.
         if (item.ItemType == LookupItemType.No_matches)
         {
            textView.Text = Strings.None;
            var disabledColor = ContextCompat.GetColorStateList(textView.Context, SR.Color.WeltadorGrayMedium);

            textView.SetTextColor(UmaColors.Black.ToUIColor());
            textView.SetTypeface(null, TypefaceStyle.Bold);
         }
         else if (item.ItemType == LookupItemType.Item)
         {
            textView.Text = item.Text;
            var textColor = ContextCompat.GetColorStateList(textView.Context, SR.Color.WeltadorText);
            textView.SetTextColor(textColor);
         }
         else
         {
            // A blank search shows the plain add-new label. Otherwise the search text is formatted
            // into the label.
            if (string.IsNullOrEmpty(_listData.SearchItem.Text))
            {
               textView.Text = Strings.AddNew;
            }
            else
            {
               textView.Text = string.Format(Strings.AddNewItem, _listData.SearchItem.Text);
            }

            var textColor = ContextCompat.GetColorStateList(textView.Context, SR.Color.WeltadorBlack);
            textView.SetTextColor(textColor);
         }

         // The tag lets ItemView_OnItemClicked find out which item a plain text row stands for.
         textView.Tag = new ItemContainer { Item = item };
         return textView;
      }

      void ItemView_OnIsActionVisibleChanged(object sender, bool actionsVisible)
      {
         var lookupItemView = sender as LookupItemView;
         if (lookupItemView != null)
         {
            // Opening actions on one row first resets the previously tracked row, which keeps at
            // most one row open.
            if (actionsVisible)
            {
               _previousLookupItemView?.ResetViewSwipeState();
               _previousLookupItemView = lookupItemView;
            }
            else if (_previousLookupItemView == lookupItemView)
            {
               _previousLookupItemView = null;
            }
         }
      }

      void ItemView_OnItemClicked(object sender, EventArgs e)
      {
         var lookupItemView = sender as LookupItemView;
         if (lookupItemView != null)
         {
            OnItemClicked?.Invoke(this, lookupItemView.LookupItem);
            return;
         }

         // Plain rows have no LookupItem property, so their item comes from the tag set in
         // GetItemView.
         var textView = sender as TextView;
         if (textView != null)
         {
            var itemContainer = textView.Tag as ItemContainer;
            if (itemContainer != null)
            {
               OnItemClicked?.Invoke(this, itemContainer.Item);
            }
         }
      }

      protected override void UpdateSectionHeaderVisibility(TextView sectionHeaderTextView, object section, LookupItem item)
      {
         // By default this function will hide the section header if the position is the same as the top item in the section
         base.UpdateSectionHeaderVisibility(sectionHeaderTextView, section, item);

         // So we don't hide the section header for each LookupItem in a section, we must manually correct the headers that
         // were hidden in the base version

         switch (item.ItemType)
         {
            // No_matches and Add_new rows never show a section header.
            case LookupItemType.No_matches:
            case LookupItemType.Add_new:
               sectionHeaderTextView.Visibility = ViewStates.Gone;
               return;

            case LookupItemType.Item:
               // Item rows keep whatever the base method decided.
               return;

            case LookupItemType.Recently_used:
            case LookupItemType.Favorites:
            case LookupItemType.All:
               // Show the header with some dimension values
               sectionHeaderTextView.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
               sectionHeaderTextView.Visibility = ViewStates.Visible;
               return;
            default:
               break;
         }
      }

      /// <summary>
      /// Measures the header, then sets its height to half the measured height with a light gray
      /// background.
      /// </summary>
      static void SetSectionSeperatorForRemainingItems(TextView sectionHeaderTextView)
      {
         // Make a new large section header for the rest of the items
         sectionHeaderTextView.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.AtMost), View.MeasureSpec.MakeMeasureSpec(ViewGroup.LayoutParams.WrapContent, MeasureSpecMode.Unspecified));
         sectionHeaderTextView.LayoutParameters = new LinearLayout.LayoutParams(sectionHeaderTextView.LayoutParameters.Width, sectionHeaderTextView.MeasuredHeight / 2);
         sectionHeaderTextView.SetBackgroundColor(UmaColors.WeltadorGrayLight.ToUIColor());
      }

      public void PerformItemAction(LookupItem.LookupItemAction itemAction, LookupItem item)
      {
         switch (itemAction)
         {
            case LookupItem.LookupItemAction.Favorite:
               _listData.FavoriteItem(item);
               break;
            case LookupItem.LookupItemAction.Forget:
               _listData.ForgetItem(item);
               break;
            case LookupItem.LookupItemAction.Unfavorite:
               _listData.UnfavoriteItem(item);
               break;
            // Unknown actions return early, so no data update or refresh happens.
            default:
               return;
         }

         // The data change rebinds rows, so the tracked open row is dropped.
         _previousLookupItemView = null;

         //Take the updated recently used and favorite data and fill the appropriate positions.
         _listData.UpdateQuickSelectItems();

         // Update the UI by refreshing the appropriate positions for the recently used and favorite items
         var changedItemTypes = new HashSet<LookupItemType> { LookupItemType.All, LookupItemType.Favorites, LookupItemType.Recently_used };
         for (int position = 0; position < _listData.Items.Count; position++)
         {
            var itemType = _listData.Items[position].ItemType;
            // Remove returns true only the first time each type is seen, so just the first row of
            // each quick-select type is notified. For example, rows Recently_used, Favorites, All,
            // Item notify positions 0, 1 and 2, and the loop then stops.
            if (changedItemTypes.Remove(itemType))
            {
               NotifyItemChanged(position);
            }

            // Stops scanning once all three types are found, so a long list is not walked to its
            // end.
            if (changedItemTypes.Count == 0)
            {
               break;
            }
         }
      }

      public override object GetItemSection(LookupItem item)
      {
         // The three quick-select types get localized section titles. Other types use the base
         // section.
         switch (item.ItemType)
         {
            case LookupItemType.Recently_used:
               return Strings.RecentlyUsed;
            case LookupItemType.Favorites:
               return Strings.Favorites;
            case LookupItemType.All:
               return Strings.All;
            default:
               return base.GetItemSection(item);
         }
      }

      public override int GetListViewSectionHeaderTextColor(LookupItem item)
      {
         // Returns color resource ids, one per quick-select type, not color values.
         if (item.ItemType == LookupItemType.Favorites)
            return SR.Color.WeltadorBlue;

         if (item.ItemType == LookupItemType.Recently_used)
            return SR.Color.WeltadorDarkGreen;

         if (item.ItemType == LookupItemType.All)
            return SR.Color.WeltadorPink;

         return base.GetListViewSectionHeaderTextColor(item);
      }

      protected override bool IsChecked(LookupItem item)
      {
         // With nothing selected, no row is checked.
         if (_listData.SelectedItem == null)
            return false;

         if (item.ItemType == LookupItemType.Recently_used || item.ItemType == LookupItemType.Favorites)
         {
            var lookupItemKey = item.Item as ILookupItemKey;
            var selectedLookupItemKey = _listData.SelectedItem?.Item as ILookupItemKey;

            // A quick-select row counts as checked if the request's predicate accepts it, or if
            // both items have lookup keys and the keys are equal.
            if (_listData.Request.SelectedItemPredicate(item.Item)
               || (lookupItemKey != null
                  && selectedLookupItemKey != null
                  && lookupItemKey.KeyForItem.Equals(selectedLookupItemKey.KeyForItem)))
            {
               return true;
            }

            return false;
         }

         // Other rows rely on the base class's checked set.
         return CheckedItems.Contains(item);
      }

      protected override void OnSearchTextChanged()
      {
         // Whitespace-only text becomes empty, and other text is trimmed. For example, "  ab "
         // becomes "ab", which the add-new label then shows.
         string searchText = string.IsNullOrWhiteSpace(SearchText) ? string.Empty : SearchText.Trim();
         _listData.SearchItem.Text = searchText;
      }
   }
}
