/*
 * A designer row that wraps one inflated layout, shows its text and an optional label, and can be
 * dragged by a handle image inside a parent DesignerLayout. The view is the touch listener for its
 * own handle: Down tells the parent a drag begins, later events shrink the row once to a fixed
 * width and move it under the finger while reporting its position, and Up or Cancel restore the
 * background and report where it ended. A click on the content toggles selection and tells the
 * parent. The content is measured and laid out to fill this view, so the row takes the content's
 * size.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

using AView = Android.Views.View;
using static Android.Views.View;
using WeltadorResources = WelriVio.UI.Properties.Resources;

namespace WelriVio.UI.Designer
{
   class DesignLayoutItemView : ViewGroup, IOnTouchListener
   {

      /// <summary>
      /// Width of the layout when the view is being dragged.
      /// </summary>
      private static readonly int DraggingWidth = 500;

      private AView _content;
      /// <summary>
      /// Offset from the finger's raw position to the row's position, captured once per drag so the
      /// row keeps the same grab point while it follows the finger.
      /// </summary>
      private float _dX;
      private float _dY;
      /// <summary>
      /// Set from the handle's Down until Up or Cancel; OnInterceptTouchEvent also reads it.
      /// </summary>
      private bool _isDragging;
      /// <summary>
      /// Makes the shrink and the offset capture happen only on the first Move of a drag; cleared
      /// on Down.
      /// </summary>
      private bool _draggerWidthReduced;
      private bool _isSelected;
      private LabelLocation _labelLocation;

      private TextView _title;
      private TextView _label;

      private LinearLayout _designerPreviewLayout;

      /// <summary>
      /// Contains the text of this item.
      /// </summary>
      string _text = string.Empty;

      public AView Content
      {
         get
         {
            return _content;
         }
         private set
         {
            // Swapping removes the old content before adding the new one, so a replaced content
            // view does not stay a child.
            if (_content != value)
            {
               if (_content != null)
               {
                  RemoveView(_content);
               }
               _content = value;
               if (_content != null)
               {
                  AddView(_content);
               }
            }
         }
      }

      public bool IsDragging
      {
         get
         {
            return _isDragging;
         }
      }

      public bool IsSelected
      {
         get
         {
            return _isSelected;
         }
         set
         {
            // Recolors only on a real change: light gray when unselected, medium gray when
            // selected.
            if (_isSelected != value)
            {
               _isSelected = value;

               Color bc = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.WeltadorGrayLight));
               if (_isSelected)
               {
                  bc = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.WeltadorGrayMedium));
               }
               _content?.SetBackgroundColor(bc);
            }
         }
      }

      public LabelLocation LabelLocation
      {
         get
         {
            return _labelLocation;
         }

         set
         {
            // Always refreshes the label, even when the same location is set again.
            _labelLocation = value;

            UpdateLabel();
         }
      }

      public string Text
      {
         get
         {
            return _text;
         }
         set
         {
            // Only a different string updates the title view; setting an equal value does nothing.
            if (_text != value)
            {
               _text = value;

               _title.Text = _text;
            }
         }
      }

      public ImageView DragHandlerImageView { get; set; }

      public DesignLayoutItemView(Context context) : base(context)
      {
         Initialize(context);
      }

      public DesignLayoutItemView(Context context, IAttributeSet attrs) : base(context, attrs)
      {
         Initialize(context);
      }

      public DesignLayoutItemView(Context context, IAttributeSet attrs, int defStyle) :
         base(context, attrs, defStyle)
      {
         Initialize(context);
      }

      private void Initialize(Context context)
      {
         // create content view
         AView content = View.Inflate(context, Resource.Layout.DesignerItem, null);
         
         // setup dragger
         DragHandlerImageView = (ImageView) content.FindViewById(Resource.Id.DragHandler);
         // The row listens to its own handle, so drags start only from the handle image.
         DragHandlerImageView.SetOnTouchListener(this);

         // Going through the property adds the inflated layout as this view's child.
         Content = content;

         // The tint is applied only when the drawable is found; otherwise the handle keeps the
         // image from the layout. Mutate keeps the tint from reaching other users of the same
         // drawable.
         if(ImageHelper.TryGetDrawable(out Drawable d, Android.App.Application.Context, Resource.Drawable.ic_reorder))
         {
            d = Android.Support.V4.Graphics.Drawable.DrawableCompat.Wrap(d);

            Android.Support.V4.Graphics.Drawable.DrawableCompat.SetTint(d.Mutate(), Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.WeltadorGrayDark));
            DragHandlerImageView.SetImageDrawable(d);
         }

         _title = (TextView)content.FindViewById(Resource.Id.DesignLabel);
         _title.Gravity = Android.Views.GravityFlags.CenterVertical;


         Color bc = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.WeltadorGrayLight));
         Content?.SetBackgroundColor(bc);


         _label = (TextView)content.FindViewById(Resource.Id.DesignLabelPrefix);
         _label.Text = string.Format(WeltadorResources.Label, WeltadorResources.LabelText);

         _designerPreviewLayout = (LinearLayout)content.FindViewById(Resource.Id.DesignerPreviewLayout);
      }

      protected override void OnLayout(bool changed, int l, int t, int r, int b)
      {
         if (_content != null)
         {
            // The content always fills this view's bounds, whatever l, t, r and b are.
            _content.Layout(0, 0, Width, Height);
         }

      }

      private void UpdateLabel()
      {
         if (_label != null && _designerPreviewLayout != null)
         {
            // Left shows the label beside the preview, Top shows it above, and any other value
            // hides it with a horizontal layout.
            switch (LabelLocation)
            {
               case LabelLocation.Left:
                  _label.Visibility = ViewStates.Visible;
                  _designerPreviewLayout.Orientation = Orientation.Horizontal;
                  break;
               case LabelLocation.Top:
                  _label.Visibility = ViewStates.Visible;
                  _designerPreviewLayout.Orientation = Orientation.Vertical;
                  break;
               default:
                  _label.Visibility = ViewStates.Gone;
                  _designerPreviewLayout.Orientation = Orientation.Horizontal;
                  break;
            }
         }



         // Runs even when the views are missing, since the label change can alter the row's size.
         this.RequestLayout();
      }

      protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
      {
         // the selected bg overlayes the whole cell including all children of the frame layout
         // this should be the size of the cell itself
         if (_content != null)
         {
            // The parent's specs go to the content unchanged and the row adopts the content's
            // measured size.
            _content.Measure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(_content.MeasuredWidth, _content.MeasuredHeight);
         }
         else
         {
            SetMeasuredDimension(0, 0);
         }
      }

      private void SelectedBg_TouchUpInside(object sender, EventArgs e)
      {
         DesignerLayout designerLayout = GetDesignLayout();
         // Clicks are ignored unless the parent is a DesignerLayout.
         if (designerLayout == null)
         {
            return;
         }

         // toggle the selected state
         IsSelected = !IsSelected;
         designerLayout.OnItemSelectionChanged(this);
      }

      protected override void OnAttachedToWindow()
      {
         base.OnAttachedToWindow();

         // Subscribed on attach and removed on detach, so each attach adds exactly one handler.
         _content.Click += SelectedBg_TouchUpInside;
      }

      protected override void OnDetachedFromWindow()
      {
         _content.Click -= SelectedBg_TouchUpInside;

         base.OnDetachedFromWindow();
      }
      private DesignerLayout GetDesignLayout()
      {
         return Parent as DesignerLayout;
      }

      public bool OnTouch(AView v, MotionEvent e)
      {
         DesignerLayout designerLayout = GetDesignLayout();
         if(e.Action == MotionEventActions.Down)
         {
            _isDragging = true;
            _draggerWidthReduced = false;
            designerLayout.OnDragBegin(this);

         }else if(e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
         {
            _isDragging = false;
            // Read before the background is reset; it is the row's X and Y within its parent where
            // the drag ended.
            Android.Graphics.PointF absolutePosition = new Android.Graphics.PointF(this.GetX(), this.GetY());
            Color bc = new Color(Android.Support.V4.Content.ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.WeltadorGrayLight));
            _content?.SetBackgroundColor(bc);
            designerLayout.OnDragEnd(this, absolutePosition);
         }else if (_isDragging)
         {
            if (e.Action == MotionEventActions.Move)
            {
               if (!_draggerWidthReduced)
               {
                  // The row is forced to exactly DraggingWidth by its current height and re-laid
                  // out against its right edge; the offsets are then taken from the new position.
                  // For example, GetX 580 and RawX 1000 give _dX -420, so a later RawX 900 puts
                  // the row at 480.
                  Measure(MeasureSpec.MakeMeasureSpec(DraggingWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(Height, MeasureSpecMode.Exactly));
                  this.Layout(Right - DraggingWidth, Top, Right, Bottom);
                  _dX = this.GetX() - e.RawX;
                  _dY = this.GetY() - e.RawY;
                  _draggerWidthReduced = true;
               }
            }

            // Captured before this event's move starts, so the parent receives the position from
            // before the move.
            Android.Graphics.PointF absolutePosition = new Android.Graphics.PointF(this.GetX(), this.GetY());
            // A zero duration moves the row straight to the finger instead of animating.
            this.Animate().X(e.RawX + _dX).Y(e.RawY + _dY).SetDuration(0).Start();
            _content?.SetBackgroundResource(Resource.Drawable.shadow);
            designerLayout.OnDragContinue(this, absolutePosition);
         }
         // Every handle event is consumed, so the later events of the gesture keep arriving here.
         return true;
      }

      public override bool OnInterceptTouchEvent(MotionEvent ev)
      {
         var action = ev.Action;
         // Request synchronous events to disallow event interception

         if (action == MotionEventActions.Down || action == MotionEventActions.Move ||
               action == MotionEventActions.Up || action == MotionEventActions.Cancel)
         {
            // While a drag is running, ancestors are told not to intercept these actions, so a
            // scrolling parent cannot take over the gesture; otherwise interception is allowed
            // again.
            Parent.RequestDisallowInterceptTouchEvent(_isDragging);
         }
         else
         {
            Parent.RequestDisallowInterceptTouchEvent(false);
         }

         return base.OnInterceptTouchEvent(ev);
      }
   }
}
