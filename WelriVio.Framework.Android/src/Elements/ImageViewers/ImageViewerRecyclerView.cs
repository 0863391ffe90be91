/*
 * Horizontal RecyclerView that shows the element's items through its own adapter and snaps so one
 * item settles after a fling. It reports the index of the first fully visible item as
 * CurrentPosition. The scroll listener updates the position whenever some item is fully visible,
 * and CurrentPositionChanged fires only when the value actually changes. Disposing detaches the
 * adapter from the view and then disposes it.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using WelriVio.Framework.UI.Images;
using Android.Views;
using ImageViewAndroid = Android.Widget.ImageView;

namespace WelriVio.Framework.UI.Elements.ImageViewers
{
  public class ImageViewerRecyclerView : RecyclerView
  {
    private readonly LinearLayoutManager _linearLayoutManager;
    private ImageViewerElementAdapter _adapter;
    private int _currentPosition;

    public int CurrentPosition
    {
      get => _currentPosition;
      private set
      {
        if (_currentPosition != value)
        {
          _currentPosition = value;
          CurrentPositionChanged?.Invoke(this, _currentPosition);
        }
      }
    }

    public event EventHandler<int> CurrentPositionChanged;

    public ImageViewerRecyclerView(Context context, ImageViewerElement imageViewerElement)
    : base(context)
    {
      _linearLayoutManager = new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false);
      // With prefetch off, no cells are laid out ahead of the scroll.
      _linearLayoutManager.ItemPrefetchEnabled = false;
      SetLayoutManager(_linearLayoutManager);
      _adapter = new ImageViewerElementAdapter(context, imageViewerElement);
      SetAdapter(_adapter);
      new LinearSnapHelper().AttachToRecyclerView(this);
      this.ScrollChange += ImageViewerRecyclerView_ScrollChange;
    }

    /// <summary>
    /// Jumps straight to the position without a smooth scroll.
    /// </summary>
    public void SetPosition(int position)
    {
      _linearLayoutManager.ScrollToPosition(position);
    }

    private void ImageViewerRecyclerView_ScrollChange(object sender, ScrollChangeEventArgs e)
    {
      // While a scroll leaves no item fully visible, NoPosition comes back and the last known
      // position is kept.
      int firstPosition = ((LinearLayoutManager)this.GetLayoutManager()).FindFirstCompletelyVisibleItemPosition();
      if (firstPosition != RecyclerView.NoPosition)
        CurrentPosition = firstPosition;
    }

    /// <summary>
    /// The adapter is cleared from the view before it is disposed, so the view no longer refers to
    /// a disposed adapter.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.SetAdapter(null);
        _adapter.Dispose();
        _adapter = null;
      }
      base.Dispose(disposing);
    }
  }
}
