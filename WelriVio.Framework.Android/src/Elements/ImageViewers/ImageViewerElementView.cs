/*
 * Hosts the image viewer element in a FrameLayout and switches between two layouts based on the
 * element's HasItems. One is a horizontal image strip with an "x of y" counter pinned to the top
 * right; the other is a single "no attachments" message. The layout is built in the constructor
 * and rebuilt on attach if a detach removed it. While the view is attached, a change to HasItems
 * swaps the layouts. The counter follows the strip's scroll position through
 * CurrentPositionChanged and also follows changes to Items. On detach the strip's position is
 * saved to the element's CurrentPosition and both layouts are removed, so a reattached view
 * reopens at the same image.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Content;
using WelriVio.UI.Helpers;
using WelriVio.Framework.UI.Images;
using WelriVio.Localization;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Android.Widget;

namespace WelriVio.Framework.UI.Elements.ImageViewers
{
  public class ImageViewerElementView : FrameLayout
  {
    private ImageViewerRecyclerView _imageViewerRecyclerView;
    private ImageViewerElement _imageViewerElement;
    private TextView _imageCountTextView;
    private TextView _noItemsTextView;
    /// <summary>
    /// At most one of the two flags is true: each Add method removes the other layout first and
    /// then sets its own flag.
    /// </summary>
    private bool _itemsPopulatedLayoutAdded;
    private bool _noItemsLayoutAdded;
    /// <summary>
    /// Counter text size in sp: 12, 16 or 18 for Small, Medium and Large; any other height uses 12.
    /// </summary>
    private readonly int _textSize;

    public ImageViewerElementView(Context context, ImageViewerElement imageViewerElement)
      : base(context)
    {
      _imageViewerElement = imageViewerElement;

      switch (_imageViewerElement.Height)
      {
        case CpiImageViewerHeight.Small:
          _textSize = 12;
          break;
        case CpiImageViewerHeight.Medium:
          _textSize = 16;
          break;
        case CpiImageViewerHeight.Large:
          _textSize = 18;
          break;
        default:
          _textSize = 12;
          break;
      }

      if (_imageViewerElement.HasItems)
        AddItemsPopulatedLayout();
      else
        AddNoItemsLayout();
    }

    protected override void OnAttachedToWindow()
    {
      base.OnAttachedToWindow();
      _imageViewerElement.PropertyChanged += ImageViewerElement_PropertyChanged;
      // On the first attach the constructor has already set a flag, so nothing is added twice.
      // Both flags are false only after a detach has torn the layouts down.
      if (!_itemsPopulatedLayoutAdded && !_noItemsLayoutAdded)
      {
        if (_imageViewerElement.HasItems)
          AddItemsPopulatedLayout();
        else
          AddNoItemsLayout();
      }
    }

    /// <summary>
    /// Layout params are read only after AddView, because FrameLayout gives a child its default
    /// params when the child is added.
    /// </summary>
    private void AddItemsPopulatedLayout()
    {
      if (_noItemsLayoutAdded)
        RemoveNoItemsLayout();

      _imageViewerElement.Items.CollectionChanged += ImageViewerElement_ItemsCollectionChanged;
      _imageViewerRecyclerView = new ImageViewerRecyclerView(Context, _imageViewerElement);
      _imageCountTextView = new TextView(Context);

      AddView(_imageViewerRecyclerView);
      AddView(_imageCountTextView);

      _imageViewerRecyclerView.CurrentPositionChanged += OnCurrentPositionChanged;

      if (_imageViewerRecyclerView.LayoutParameters is FrameLayout.LayoutParams recyclerViewLayoutParams)
      {
        recyclerViewLayoutParams.Width = LayoutParams.MatchParent;
        recyclerViewLayoutParams.Height = LayoutParams.WrapContent;
      }

      _imageCountTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, _textSize);
      _imageCountTextView.SetTextColor(UmaColors.White.ToUIColor());
      _imageCountTextView.SetBackgroundResource(Resource.Drawable.IndicatorBackground);
      if (_imageCountTextView.LayoutParameters is FrameLayout.LayoutParams imageCountTextViewLayoutParams)
      {
        imageCountTextViewLayoutParams.Width = LayoutParams.WrapContent;
        imageCountTextViewLayoutParams.Height = LayoutParams.WrapContent;
        imageCountTextViewLayoutParams.Gravity = Android.Views.GravityFlags.Top | Android.Views.GravityFlags.Right;
        DisplayHelper.SetMarginDp(imageCountTextViewLayoutParams, Context, 0, 10, 15, 0);
      }

      // Starts the strip at the element's saved position and sets the counter text for that same
      // position directly.
      _imageViewerRecyclerView.SetPosition(_imageViewerElement.CurrentPosition);
      UpdateTextWithPosition(_imageViewerElement.CurrentPosition);

      _itemsPopulatedLayoutAdded = true;
    }

    private void AddNoItemsLayout()
    {
      if (_itemsPopulatedLayoutAdded)
        RemoveItemsPopulatedLayout();

      _noItemsTextView = new TextView(Context);
      _noItemsTextView.Text = Strings.NoAttachmentsToPreview;
      DisplayHelper.SetPaddingDp(_noItemsTextView, 16, 0, 16, 10);

      _noItemsTextView.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);

      AddView(_noItemsTextView);

      if (_noItemsTextView.LayoutParameters is FrameLayout.LayoutParams noItemsTextViewLayoutParams)
      {
        noItemsTextViewLayoutParams.Height = LayoutParams.WrapContent;
        noItemsTextViewLayoutParams.Width = LayoutParams.MatchParent;
      }
      _noItemsLayoutAdded = true;
    }

    /// <summary>
    /// Disposes the strip and counter and clears the fields; later counter updates then find no
    /// counter view and do nothing.
    /// </summary>
    private void RemoveItemsPopulatedLayout()
    {
      RemoveView(_imageViewerRecyclerView);
      RemoveView(_imageCountTextView);
      _imageViewerElement.Items.CollectionChanged -= ImageViewerElement_ItemsCollectionChanged;

      _imageViewerRecyclerView?.Dispose();
      _imageCountTextView?.Dispose();
      _imageViewerRecyclerView = null;
      _imageCountTextView = null;

      _itemsPopulatedLayoutAdded = false;
    }

    private void RemoveNoItemsLayout()
    {
      RemoveView(_noItemsTextView);
      _noItemsTextView?.Dispose();
      _noItemsTextView = null;
      _noItemsLayoutAdded = false;
    }
    private void OnCurrentPositionChanged(object sender, int currentPosition)
    {
      UpdateTextWithPosition(currentPosition);
    }

    /// <summary>
    /// The counter is 1-based and only shown when there are two or more items. For example,
    /// position 0 of 3 items formats Strings.X_OutOf_Y with 1 and 3. With one item or no items it
    /// is hidden, and with no counter view nothing happens.
    /// </summary>
    private void UpdateTextWithPosition(int currentPosition)
    {
      if (_imageCountTextView != null)
      {
        if (_imageViewerElement.Items.Count > 1)
        {
          _imageCountTextView.Text = string.Format(Strings.X_OutOf_Y, currentPosition + 1, _imageViewerElement.Items.Count);
          _imageCountTextView.Visibility = Android.Views.ViewStates.Visible;
        }
        else
          _imageCountTextView.Visibility = Android.Views.ViewStates.Gone;
      }
    }

    /// <summary>
    /// Only HasItems is watched; when it changes while attached, the layout is swapped.
    /// </summary>
    private void ImageViewerElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(_imageViewerElement.HasItems))
      {
        if (_imageViewerElement.HasItems)
          AddItemsPopulatedLayout();
        else
          AddNoItemsLayout();
      }
    }

    /// <summary>
    /// If the saved position is still inside Items, the counter uses it. Otherwise the counter uses
    /// the strip's position, but only when the change added items. For example, with a saved
    /// position of 4, removing an item to leave 3 leaves the text unchanged.
    /// </summary>
    private void ImageViewerElement_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (_imageViewerElement.Items.Count > _imageViewerElement.CurrentPosition)
      {
        UpdateTextWithPosition(_imageViewerElement.CurrentPosition);
      }
      else
      {
        if (e.NewItems?.Count > 0)
          UpdateTextWithPosition(_imageViewerRecyclerView.CurrentPosition);
      }
    }

    protected override void OnDetachedFromWindow()
    {
      // Saves the position before the strip is disposed; if there is no strip, 0 is saved.
      _imageViewerElement.CurrentPosition = _imageViewerRecyclerView?.CurrentPosition ?? 0;
      _imageViewerElement.PropertyChanged -= ImageViewerElement_PropertyChanged;
      // Both layouts are torn down; attaching again rebuilds the one that HasItems calls for.
      RemoveItemsPopulatedLayout();
      RemoveNoItemsLayout();
      base.OnDetachedFromWindow();
    }
  }
}
