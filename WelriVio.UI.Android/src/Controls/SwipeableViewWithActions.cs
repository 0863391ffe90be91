/*
 * A FrameLayout that keeps optional left and right action buttons beneath a content view and lets
 * the user drag the content sideways to uncover them. Touches on the content view go through a
 * GestureDetector. OnScroll moves the content, and after every touch event the swipe state is
 * recomputed from the translation, the swiping flag, action visibility and the button widths. On
 * lift or cancel, FinishSwiping animates the content to rest: over a button, back to zero, or
 * through a full swipe that calls OnFullSwipeLeft or OnFullSwipeRight and then snaps back.
 * SetContentView must run before the view is attached to a window.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Acts as its own gesture listener and as the touch listener of ContentView, so only drags
    /// that start on the content view are tracked.
    /// </summary>
    public abstract class SwipeableViewWithActions : FrameLayout, GestureDetector.IOnGestureListener, View.IOnTouchListener
    {
        /// <summary>
        /// "Left" and "Right" name the drag direction. A negative translation (SwipingLeft...)
        /// uncovers the right button, and a positive one uncovers the left button. Swiping states
        /// hold while a finger is down; None, LeftOpen and RightOpen are resting states.
        /// </summary>
        public enum ViewSwipeState
        {
            None = 0,
            Swiping = 1,
            SwipingLeft = 2,
            SwipingLeftRightOpen = 3,
            SwipingLeftFull = 4,
            LeftOpen = 5,
            SwipingRight = 6,
            SwipingRightLeftOpen = 7,
            SwipingRightFull = 8,
            RightOpen = 9
        }

        /// <summary>
        /// Milliseconds, shared by every translation and alpha animation.
        /// </summary>
        private const long SwipeAnimationDuration = 100L;

        private GestureDetector _gestureDetector;
        private FrameLayout _leftViewGroup;
        private FrameLayout _rightViewGroup;
        private bool _isActionVisible;
        private ViewSwipeState _swipeState;
        private float _swipeSlop = -1f;
        /// <summary>
        /// Taken from an action button's ColorDrawable background and painted behind the content
        /// while that side is uncovered; stays transparent when there is no button or its
        /// background is not a ColorDrawable.
        /// </summary>
        private Color _leftActionColor = Color.Transparent;
        private Color _rightActionColor = Color.Transparent;

        public abstract void OnFullSwipeLeft();
        public abstract void OnFullSwipeRight();

        public Button LeftActionButton { get; private set; }
        public Button RightActionButton { get; private set; }
        public ViewGroup ContentView { get; private set; }

        public bool IsActionVisible
        {
            get => _isActionVisible;
            private set
            {
                // Raises OnIsActionVisibleChanged only on a real change, so repeated resets do not
                // fire the event again.
                if (_isActionVisible != value)
                {
                    _isActionVisible = value;
                    OnIsActionVisibleChanged?.Invoke(this, _isActionVisible);
                }
            }
        }

        public bool IsSwiping { get; private set; }

        public ViewSwipeState SwipeState
        {
            get => _swipeState;
            private set
            {
                // The old value is captured first so OnSwipeStateChanged can compare the previous
                // and next states; nothing runs when the state is unchanged.
                ViewSwipeState oldValue = _swipeState;
                if (_swipeState != value)
                {
                    _swipeState = value;
                    OnSwipeStateChanged(oldValue, value);
                }
            }
        }

        /// <summary>
        /// When false, the SwipingLeftFull and SwipingRightFull states can never be computed, so a
        /// drag can only open a button or reset.
        /// </summary>
        public bool SwipeToActionEnabled { get; set; }

        public event EventHandler<bool> OnIsActionVisibleChanged;

        public SwipeableViewWithActions(Context context) : base(context)
        {
            Initialize();
        }

        public SwipeableViewWithActions(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        private void Initialize()
        {
            _gestureDetector = new GestureDetector(this);
            _swipeSlop = ViewConfiguration.Get(Context).ScaledTouchSlop;

            _leftViewGroup = new FrameLayout(Context);
            _rightViewGroup = new FrameLayout(Context);

            // The button holders are added before the content, so the content added later at
            // ChildCount is drawn above them and hides them until it is moved aside.
            var leftParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Left);
            var rightParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Right);
            AddView(_leftViewGroup, leftParams);
            AddView(_rightViewGroup, rightParams);
        }

        /// <summary>
        /// Replaces any existing left button. Passing null only removes the current one and resets
        /// its colour to transparent.
        /// </summary>
        protected void AddLeftActionButton(Button actionButton)
        {
            if (LeftActionButton != null)
            {
                _leftViewGroup.RemoveView(LeftActionButton);
                LeftActionButton = null;
                _leftActionColor = Color.Transparent;
            }

            if (actionButton != null)
            {
                LeftActionButton = actionButton;
                if (LeftActionButton.Background is ColorDrawable colorDrawable)
                {
                    _leftActionColor = colorDrawable.Color;
                }
                var layoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Left);
                _leftViewGroup.AddView(LeftActionButton, layoutParams);
            }
        }

        /// <summary>
        /// Mirror of AddLeftActionButton for the right side, anchored to the right edge.
        /// </summary>
        protected void AddRightActionButton(Button actionButton)
        {
            if (RightActionButton != null)
            {
                _rightViewGroup.RemoveView(RightActionButton);
                RightActionButton = null;
                _rightActionColor = Color.Transparent;
            }

            if (actionButton != null)
            {
                RightActionButton = actionButton;
                if (RightActionButton.Background is ColorDrawable colorDrawable)
                {
                    _rightActionColor = colorDrawable.Color;
                }
                var layoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Right);
                _rightViewGroup.AddView(RightActionButton, layoutParams);
            }
        }

        /// <summary>
        /// Registers this view as the content's touch listener, which is the only path by which
        /// gestures reach the detector, and appends the content above the button holders.
        /// </summary>
        protected void SetContentView(ViewGroup viewGroup)
        {
            var layoutParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            ContentView = viewGroup;
            ContentView.SetOnTouchListener(this);
            base.AddView(ContentView, ChildCount, layoutParams);
        }

        /// <summary>
        /// Fails fast when a subclass never called SetContentView, because every swipe path
        /// dereferences ContentView.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            if (ContentView == null)
            {
                throw new NullReferenceException(nameof(ContentView));
            }

            base.OnAttachedToWindow();
        }

        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent initialDownMotionEvent, MotionEvent moveMotionEvent, float velocityX, float velocityY)
        {
            return false;
        }

        /// <summary>
        /// dX and dY are measured from the initial down event rather than from the previous move,
        /// and dX is added to the current translation on each scroll callback once a swipe has
        /// begun.
        /// </summary>
        public bool OnScroll(MotionEvent initialDownMotionEvent, MotionEvent moveMotionEvent, float distanceX, float distanceY)
        {
            float dX = moveMotionEvent.GetX() - initialDownMotionEvent.GetX();
            float dY = moveMotionEvent.GetY() - initialDownMotionEvent.GetY();

            if (IsSwiping || StartSwipe(dX, dY))
            {
                ContentView.TranslationX += dX;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rejects mainly vertical drags so they are left to the parent, and rejects every drag
        /// when there are no buttons. Otherwise it needs more than 5 dp of horizontal travel. At a
        /// density of 3, dX 20 px and dY 10 px start a swipe, while dX 12 px does not, so later
        /// events test again.
        /// </summary>
        private bool StartSwipe(float dX, float dY)
        {
            if (Math.Abs(dY) > Math.Abs(dX))
            {
                return false;
            }

            if (RightActionButton == null && LeftActionButton == null)
            {
                return false;
            }

            bool startSwipe = Math.Abs(dX) > DisplayHelper.ConvertDpToPixel(5, Context);
            if (startSwipe)
            {
                IsSwiping = true;
            }

            return startSwipe;
        }

        public virtual void OnLongPress(MotionEvent initialOnDownEvent)
        {
        }

        public virtual void OnShowPress(MotionEvent downMotion)
        {
        }

        public virtual bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Consumes every touch on the content view, so the content's own touch handling does not
        /// run. While swiping, the parent is told not to intercept, so a scrolling container cannot
        /// take over the drag. Up or Cancel releases the parent and settles the view.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v == ContentView)
            {
                _gestureDetector.OnTouchEvent(e);
                UpdateSwipeState();

                if (IsSwiping)
                {
                    if (e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel)
                    {
                        Parent.RequestDisallowInterceptTouchEvent(false);
                        FinishSwiping();
                    }
                    else
                    {
                        Parent.RequestDisallowInterceptTouchEvent(true);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Haptic feedback fires when a drag enters or leaves a full-swipe state; resting states
        /// never trigger it. Button visibility and background are refreshed on every state change.
        /// </summary>
        protected virtual void OnSwipeStateChanged(ViewSwipeState oldValue, ViewSwipeState newValue)
        {
            switch (newValue)
            {
                case ViewSwipeState.None:
                case ViewSwipeState.LeftOpen:
                case ViewSwipeState.RightOpen:
                    break;
                default:
                    if (newValue == ViewSwipeState.SwipingLeftFull || oldValue == ViewSwipeState.SwipingLeftFull ||
                        newValue == ViewSwipeState.SwipingRightFull || oldValue == ViewSwipeState.SwipingRightFull)
                    {
                        PerformHapticFeedback(FeedbackConstants.LongPress);
                    }
                    break;
            }

            UpdateActionButtons();
        }

        /// <summary>
        /// Maps the state at release to a resting position: past half a button opens it, past the
        /// full threshold runs the full-swipe action, and anything else slides back to zero.
        /// </summary>
        private void FinishSwiping()
        {
            switch (SwipeState)
            {
                case ViewSwipeState.SwipingLeftRightOpen:
                case ViewSwipeState.RightOpen:
                    SwipeToUncoverRightActionButton();
                    break;
                case ViewSwipeState.SwipingLeftFull:
                    SwipeFullLeft();
                    break;
                case ViewSwipeState.LeftOpen:
                case ViewSwipeState.SwipingRightLeftOpen:
                    SwipeToUncoverLeftActionButton();
                    break;
                case ViewSwipeState.SwipingRightFull:
                    SwipeFullRight();
                    break;
                default:
                    ResetViewSwipeState();
                    break;
            }

            // The state is recomputed right away from the release translation, before the
            // animation ends. For an open target IsActionVisible is already true, so the sign of
            // the translation selects LeftOpen or RightOpen.
            IsSwiping = false;
            UpdateSwipeState();
        }

        /// <summary>
        /// A full swipe fades both the content and this whole view to 0.2 alpha while the content
        /// slides; other moves restore alpha to 1. onCompletion runs from the animation's end
        /// action.
        /// </summary>
        private void AnimateTranslation(float endX, bool fullSwipe, Action onCompletion = null)
        {
            float alpha = fullSwipe ? 0.2f : 1f;
            ContentView.Animate()
                .SetDuration(SwipeAnimationDuration)
                .Alpha(alpha)
                .TranslationX(endX)
                .WithEndAction(new Java.Lang.Runnable(() => onCompletion?.Invoke()));
            Animate().SetDuration(SwipeAnimationDuration).Alpha(alpha);
        }

        /// <summary>
        /// Slides the content to the negative width of the right button, then resets the view and
        /// hands control to the subclass.
        /// </summary>
        private void SwipeFullLeft()
        {
            AnimateTranslation(RightActionButtonLeftX(), true, () =>
            {
                FinishFullSwipe();
                OnFullSwipeLeft();
            });
        }

        private void SwipeFullRight()
        {
            AnimateTranslation(LeftActionButtonRightX(), true, () =>
            {
                FinishFullSwipe();
                OnFullSwipeRight();
            });
        }

        /// <summary>
        /// Jumps the content back to zero translation without animation. With IsActionVisible
        /// false, the recomputed state becomes None, and the faded view animates back to full
        /// opacity.
        /// </summary>
        private void FinishFullSwipe()
        {
            IsActionVisible = false;
            ContentView.TranslationX = 0f;
            ContentView.Alpha = 1f;
            UpdateSwipeState();
            Animate().SetDuration(SwipeAnimationDuration).Alpha(1f);
        }

        private void SwipeToUncoverRightActionButton()
        {
            IsActionVisible = true;
            AnimateTranslation(RightActionButtonLeftX(), false);
        }

        private void SwipeToUncoverLeftActionButton()
        {
            IsActionVisible = true;
            AnimateTranslation(LeftActionButtonRightX(), false);
        }

        /// <summary>
        /// Public so callers can close an open item from outside, for example when another item
        /// opens.
        /// </summary>
        public void ResetViewSwipeState()
        {
            IsActionVisible = false;
            AnimateTranslation(0f, false);
        }

        /// <summary>
        /// A full swipe needs 40% of this view's width. With a width of 1000, a left full swipe
        /// needs a translation below -400, and a right full swipe needs one above 400.
        /// </summary>
        private bool FullSwipeLeftThresholdMet(float dX)
        {
            float threshold = Width * -0.4f;
            return dX < threshold;
        }

        private bool FullSwipeRightThresholdMet(float dX)
        {
            float threshold = Width * 0.4f;
            return dX > threshold;
        }

        /// <summary>
        /// Negative width of the right button, which is the translation that fully uncovers it;
        /// falls back to -Width when there is no button.
        /// </summary>
        private float RightActionButtonLeftX()
        {
            return (RightActionButton?.Width ?? Width) * -1;
        }

        private float LeftActionButtonRightX()
        {
            return LeftActionButton?.Width ?? 0;
        }

        /// <summary>
        /// Paints this view's background with the colour of the side being uncovered, or light gray
        /// when that side has no button, and hides the opposite button. None and Swiping leave the
        /// background and visibility as they were.
        /// </summary>
        private void UpdateActionButtons()
        {
            switch (SwipeState)
            {
                case ViewSwipeState.SwipingLeft:
                case ViewSwipeState.SwipingLeftRightOpen:
                case ViewSwipeState.SwipingLeftFull:
                case ViewSwipeState.RightOpen:
                    Background = RightActionButton == null ? new ColorDrawable(Color.LightGray) : new ColorDrawable(_rightActionColor);
                    if (LeftActionButton != null)
                    {
                        LeftActionButton.Visibility = ViewStates.Invisible;
                    }
                    if (RightActionButton != null)
                    {
                        RightActionButton.Visibility = ViewStates.Visible;
                    }
                    break;
                case ViewSwipeState.LeftOpen:
                case ViewSwipeState.SwipingRight:
                case ViewSwipeState.SwipingRightLeftOpen:
                case ViewSwipeState.SwipingRightFull:
                    Background = LeftActionButton == null ? new ColorDrawable(Color.LightGray) : new ColorDrawable(_leftActionColor);
                    if (RightActionButton != null)
                    {
                        RightActionButton.Visibility = ViewStates.Invisible;
                    }
                    if (LeftActionButton != null)
                    {
                        LeftActionButton.Visibility = ViewStates.Visible;
                    }
                    break;
            }
        }

        private void UpdateSwipeState()
        {
            SwipeState = CalculateSwipeState();
        }

        /// <summary>
        /// At rest, the state depends only on IsActionVisible and the sign of the translation.
        /// While swiping, the sign picks the direction, and a translation of exactly zero gives
        /// Swiping.
        /// </summary>
        private ViewSwipeState CalculateSwipeState()
        {
            if (!IsSwiping)
            {
                if (IsActionVisible && ContentView.TranslationX > 0f)
                {
                    return ViewSwipeState.LeftOpen;
                }

                if (IsActionVisible && ContentView.TranslationX < 0f)
                {
                    return ViewSwipeState.RightOpen;
                }

                return ViewSwipeState.None;
            }

            if (ContentView.TranslationX < 0f)
            {
                return CalculateSwipeStateLeft();
            }

            if (ContentView.TranslationX > 0f)
            {
                return CalculateSwipeStateRight();
            }

            return ViewSwipeState.Swiping;
        }

        /// <summary>
        /// With a right button 200 wide, a view 1000 wide and full swipes enabled: -450 is beyond
        /// -200 and below -400, giving SwipingLeftFull; -150 is below -100, giving
        /// SwipingLeftRightOpen; -50 gives SwipingLeft. Without a right button the result is always
        /// SwipingLeft, so release resets.
        /// </summary>
        private ViewSwipeState CalculateSwipeStateLeft()
        {
            if (RightActionButton == null)
            {
                return ViewSwipeState.SwipingLeft;
            }

            if (SwipeToActionEnabled && ContentView.TranslationX < RightActionButtonLeftX() && FullSwipeLeftThresholdMet(ContentView.TranslationX))
            {
                return ViewSwipeState.SwipingLeftFull;
            }

            float openThreshold = RightActionButtonLeftX() / 2f;
            if (ContentView.TranslationX < openThreshold)
            {
                return ViewSwipeState.SwipingLeftRightOpen;
            }

            return ViewSwipeState.SwipingLeft;
        }

        /// <summary>
        /// Mirror of the left case using the left button's width. Here the button-edge test is
        /// inclusive (&gt;=), while the 40% test stays strict.
        /// </summary>
        private ViewSwipeState CalculateSwipeStateRight()
        {
            if (LeftActionButton == null)
            {
                return ViewSwipeState.SwipingRight;
            }

            if (SwipeToActionEnabled && ContentView.TranslationX >= LeftActionButtonRightX() && FullSwipeRightThresholdMet(ContentView.TranslationX))
            {
                return ViewSwipeState.SwipingRightFull;
            }

            float openThreshold = LeftActionButtonRightX() / 2f;
            if (ContentView.TranslationX > openThreshold)
            {
                return ViewSwipeState.SwipingRightLeftOpen;
            }

            return ViewSwipeState.SwipingRight;
        }
    }
}
