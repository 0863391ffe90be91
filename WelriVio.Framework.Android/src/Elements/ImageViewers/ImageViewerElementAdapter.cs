/*
 * Feeds the image viewer element's items into a horizontal RecyclerView and passes taps back to
 * the element. The constructor turns the element's height setting into one pixel height, which
 * every cell it creates receives. Binding hands each cell the item at its position, and recycling
 * resets the cell. Changes to the element's Items collection become the matching RecyclerView
 * notifications; each attached item view re-adds that subscription and each detached one removes
 * it. A tapped cell's position is looked up in Items at tap time and the item is passed to the
 * element to open.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using WelriVio.UI.Helpers;
using WelriVio.Framework.UI.Images;
using WelriVio.Metadata.Cpi;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using Android.Views;

namespace WelriVio.Framework.UI.Elements.ImageViewers
{
  public class ImageViewerElementAdapter : RecyclerView.Adapter
  {
    private readonly Context _context;
    /// <summary>
    /// Pixel height given to every view holder; it is fixed at construction from the element's
    /// Height and never recomputed.
    /// </summary>
    private readonly int _imageHeight;
    private readonly ImageViewerElement _imageViewerElement;

    public IReadOnlyList<ImageViewerItem> Items => _imageViewerElement.Items;

    public override int ItemCount => Items.Count;

    public ImageViewerElementAdapter(Context context, ImageViewerElement imageViewerElement)
    {
      _context = context;
      _imageViewerElement = imageViewerElement;
      // Small, Medium and Large map to 80, 160 and 320 dp; any other value falls back to the
      // medium 160 dp. DisplayHelper converts the figure and the cast truncates it to whole
      // pixels.
      switch (imageViewerElement.Height)
      {
        case CpiImageViewerHeight.Small:
          _imageHeight = (int)DisplayHelper.ConvertDpToPixel(80, _context);
          break;
        case CpiImageViewerHeight.Medium:
          _imageHeight = (int)DisplayHelper.ConvertDpToPixel(160, _context);
          break;
        case CpiImageViewerHeight.Large:
          _imageHeight = (int)DisplayHelper.ConvertDpToPixel(320, _context);
          break;
        default:
          _imageHeight = (int)DisplayHelper.ConvertDpToPixel(160, _context);
          break;
      }

      // Raises a full data-set change only when the element already holds items at construction.
      if (imageViewerElement.HasItems)
        NotifyDataSetChanged();
    }

    public override void OnViewAttachedToWindow(Java.Lang.Object holder)
    {
      base.OnViewAttachedToWindow(holder);
      // The subscription follows item views, not the adapter; removing first keeps the handler
      // added at most once.
      _imageViewerElement.Items.CollectionChanged -= Items_CollectionChanged;
      _imageViewerElement.Items.CollectionChanged += Items_CollectionChanged;
    }

    /// <summary>
    /// Add, Remove and Replace each notify the single position at the event's starting index, and
    /// Move passes both indexes. Reset and any other action rebind everything.
    /// </summary>
    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          this.NotifyItemInserted(e.NewStartingIndex);
          break;
        case NotifyCollectionChangedAction.Move:
          this.NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
          break;
        case NotifyCollectionChangedAction.Remove:
          this.NotifyItemRemoved(e.OldStartingIndex);
          break;
        case NotifyCollectionChangedAction.Replace:
          this.NotifyItemChanged(e.NewStartingIndex);
          break;
        case NotifyCollectionChangedAction.Reset:
          this.NotifyDataSetChanged();
          break;
        default:
          this.NotifyDataSetChanged();
          break;
      }
    }

    /// <summary>
    /// The layout is inflated with attachToRoot false because RecyclerView adds the view itself.
    /// Each new holder gets the element's logger, the computed height and the click handler.
    /// </summary>
    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
      var view = (ViewGroup)LayoutInflater.From(parent.Context)
          .Inflate(Resource.Layout.ImageViewerItem, parent, false);
      var viewHolder = new ImageViewerViewHolder(view, _imageViewerElement.Logger, _imageHeight);
      viewHolder.Click += ImageViewer_Click;
      return viewHolder;
    }

    /// <summary>
    /// Holders of any other type are left unbound.
    /// </summary>
    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
      var viewHolder = holder as ImageViewerViewHolder;
      if (viewHolder != null)
      {
        ImageViewerItem item = Items[position];
        viewHolder.ImageViewerItem = item;
      }

    }

    /// <summary>
    /// Resets the holder before it goes back to RecyclerView's pool, so it is clean when reused for
    /// another position.
    /// </summary>
    public override void OnViewRecycled(Java.Lang.Object holder)
    {
      var viewHolder = holder as ImageViewerViewHolder;
      viewHolder?.ResetViewHolder();
      base.OnViewRecycled(holder);
    }

    private async void ImageViewer_Click(object sender, int position)
    {
      // Looks up the item at click time; a cell tapped while no longer bound reports -1, which is
      // outside Items.
      if (position < 0)
        return;
      ImageViewerItem item = Items[position];
      await _imageViewerElement?.OpenItemAsync(item);
    }

    /// <summary>
    /// Drops the Items subscription; the next item view to attach adds it back.
    /// </summary>
    public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
    {
      _imageViewerElement.Items.CollectionChanged -= Items_CollectionChanged;
      base.OnViewDetachedFromWindow(holder);
    }
  }
}
