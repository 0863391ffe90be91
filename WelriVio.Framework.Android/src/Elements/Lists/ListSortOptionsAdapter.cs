/*
 * Renders each ListSortOption as a single-line TextView whose end-side icon and text color show
 * its state. The active sort direction gets an up or down arrow, the none option gets a check mark
 * while nothing is sorted, and other rows get black text with no icon. The three icons are built
 * once in the constructor and shared by all rows. GetView and GetViewForSizing both reuse a passed
 * TextView or create one, and differ only in how UpdateTextView styles it.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.Database;
using WelriVio.Framework.UI.Cards;
using WelriVio.UI.Helpers;
using WelriVio.UI.Images;
using WelriVio.UI.Lists;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using IconUtils = WelriVio.UI.Icons.IconUtils;

namespace WelriVio.Framework.UI.Elements.Lists;

public class ListSortOptionsAdapter : ArrayAdapter<ListSortOption>
{
    private Drawable _sortAscDrawable;
    private Drawable _sortDescDrawable;
    private Drawable _checkMarkDrawable;

    private IList<ListSortOption> _items;
    /// <summary>
    /// True when any option carries a sort order, and false for an empty or null list. It is
    /// recomputed on every row update, so it reflects changes made to the shared list.
    /// </summary>
    public bool SortOptionActive => _items?.Any(l => l.SortOrder.HasValue) ?? false;

    public ListSortOptionsAdapter(Context context, int resource, int textViewResourceId, IList<ListSortOption> objects) : base(context, resource, textViewResourceId, objects)
    {
        _items = objects;
        // 10 dp converted to pixels for the current display, used as the square icon size.
        var dipSize = (int)DisplayHelper.ConvertDpToPixel(10, context);
        var size = new Size(dipSize, dipSize);
        _sortAscDrawable = IconUtils.Ascending.ToDrawable(Context, size, UmaColors.WeltadorBlueLight.ToUIColor());
        _sortDescDrawable = IconUtils.Descending.ToDrawable(Context, size, UmaColors.WeltadorBlueLight.ToUIColor());
        _checkMarkDrawable = IconUtils.Check.ToDrawable(Context, size, UmaColors.WeltadorBlueLight.ToUIColor());
    }

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        var textView = (convertView as TextView) ?? CreateNewTextView(parent.Context);
        var item = GetItem(position);
        UpdateTextView(textView, item);

        return textView;
    }

    /// <summary>
    /// Fills a row with the ascending icon regardless of state, so every label is measured with
    /// room for a trailing icon.
    /// </summary>
    public View GetViewForSizing(int position, View convertView, ViewGroup parent)
    {
        var textView = (convertView as TextView) ?? CreateNewTextView(parent.Context);
        var item = GetItem(position);
        UpdateTextView(textView, item, true);

        return textView;
    }

    private TextView CreateNewTextView(Context context)
    {
        // Rows get a minimum height of 42 dp, 15 dp side padding and 10 dp between text and icon;
        // SetMaxLines(1) keeps long labels to one line.
        var view = new TextView(context, null, Resource.Attribute.textAppearanceListItem)
        {
            Gravity = GravityFlags.CenterVertical | GravityFlags.Start,
            LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
        };
        view.SetMaxLines(1);
        view.SetMinimumHeight((int)DisplayHelper.ConvertDpToPixel(42, context));
        view.SetPaddingDp(15, 0, 15, 0);
        view.CompoundDrawablePadding = (int)DisplayHelper.ConvertDpToPixel(10, context);
        return view;
    }

    private void UpdateTextView(TextView textView, ListSortOption listSortOption, bool sizing = false)
    {
        textView.Text = listSortOption.Label;
        if (sizing)
        {
            textView.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, _sortAscDrawable, null);
            return;
        }

        // The branches run in order and each one sets the drawables, since a recycled TextView
        // still carries the previous row's icon and color.
        if (!SortOptionActive && listSortOption.IsNone)
        {
            textView.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, _checkMarkDrawable, null);
            textView.SetTextColor(UmaColors.WeltadorBlueLight.ToUIColor());
            return;
        }
        
        if(listSortOption.SortOrder == null)
        {
            textView.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, null, null);
            textView.SetTextColor(Color.Black);
            return;
        }
        
        // Any non-null order other than Ascending shows the descending icon.
        var drawable = listSortOption.SortOrder == ESortOrder.Ascending ? _sortAscDrawable : _sortDescDrawable;

        textView.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, drawable, null);
        textView.SetTextColor(UmaColors.WeltadorBlueLight.ToUIColor());
    }
}
