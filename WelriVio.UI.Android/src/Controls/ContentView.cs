using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;


namespace WelriVio.UI.Controls
{
    /// <summary>Hosts a single content view in an Android ViewGroup.</summary>
    /// <remarks>
    /// The only child of <c>ContentView</c> is its <c>Content</c> view.
    /// </remarks>
    public class ContentView : ViewGroup
    {
        private Android.Views.View _content;

        /// <summary>Gets or sets the hosted content view.</summary>
        /// <remarks>
        /// Setting <c>Content</c> removes the previous child view and adds the new one.
        /// </remarks>
        public Android.Views.View Content
        {
            get { return _content; }
            set
            {
                // Assigning the same view again does nothing, so it is never removed and re-added.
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

        public ContentView(Context context) :
            base(context)
        {
        }

        public ContentView(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public ContentView(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
        }

        /// <summary>Inflates the given layout and sets it as the content.</summary>
        public virtual void SetContentView(int layoutResID)
        {
            // Inflating with a null root means the layout's own layout parameters are not applied.
            var view = Android.Views.View.Inflate(Context, layoutResID, null);
            SetContentView(view);
        }

        /// <summary>Sets the given view as the content.</summary>
        public virtual void SetContentView(Android.Views.View view)
        {
            Content = view;
        }

        /// <summary>Measures the ViewGroup to the size of its content.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_content != null)
            {
                _content.Measure(widthMeasureSpec, heightMeasureSpec);
                // The host takes exactly the size its content asks for, so the measure specs pass
                // straight through.
                SetMeasuredDimension(_content.MeasuredWidth, _content.MeasuredHeight);
            }
            else
            {
                // Required to call base.SetMeasuredDimentions or instance measure 
                // will throw
                SetMeasuredDimension(0, 0);
            }
        }

        /// <summary>
        /// Assigns a size and position to each child view.
        /// </summary>
        /// <remarks>
        /// The content is laid out to fill the whole ViewGroup.
        /// </remarks>
        /// <param name="changed">If true, the size of changed.</param>
        /// <param name="l">Left position for the content.</param>
        /// <param name="t">Top position for the content.</param>
        /// <param name="r">Right position for the content.</param>
        /// <param name="b">Bottom position for the content.</param>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if (_content != null)
            {
                // Coordinates are relative to this view, so the content starts at 0,0 and fills
                // the full width and height, whatever l, t, r and b are.
                _content.Layout(0, 0, Width, Height);
            }
        }
    }
}
