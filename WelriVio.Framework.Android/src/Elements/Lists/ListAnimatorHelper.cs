/*
 * Slides a header view up out of sight and back as a RecyclerView scrolls, driven by the caller
 * passing each scroll event to HandleScroll. Two ObjectAnimators move the header's translationY,
 * one to zero and one to minus its measured height, and their start, end and cancel events keep
 * _state in step with what the header is doing. HandleScroll compares the first visible item
 * position and the caller's Y value against the last recorded ones and picks an animator from the
 * current state. It records new positions only once a move reaches the threshold. When scrolling
 * stops, a hidden or hiding header is brought back.
 */
using System;
using Android.Animation;
using AndroidX.RecyclerView.Widget;
using Android.Views;

namespace WelriVio.Framework.UI.Elements.Lists;

public sealed class ListAnimatorHelper
{
    /// <summary>
    /// Minimum change before a scroll counts: two item positions in most states, or two units of
    /// the caller's Y value while off screen.
    /// </summary>
    private const int _scrollThreshhold = 2;

    /// <summary>
    /// Sorting header
    /// </summary>
    private readonly View _header;

    private ObjectAnimator _sortFilterHeaderReturnAnimator;
    private ObjectAnimator _sortFilterHeaderHideAnimator;

    private enum AnimationState
    {
        OnScreen,
        OffScreen,
        Returning,
        Hiding
    }

    /// <summary>
    /// Starts as OnScreen, the enum's default value, so the first downward scroll past the
    /// threshold hides the header.
    /// </summary>
    private AnimationState _state;
    private int _previousYPos;

    private bool SortBarIsReturning => _sortFilterHeaderReturnAnimator?.IsRunning == true || _sortFilterHeaderReturnAnimator?.IsStarted == true;
    private bool SortBarIsHiding => _sortFilterHeaderHideAnimator?.IsRunning == true || _sortFilterHeaderHideAnimator?.IsStarted == true;

    /// <summary>
    /// Starting at -1 means the first visible position is compared against a position before the
    /// list; from position 0 the gap is only 1, which is below the threshold.
    /// </summary>
    private int _previousFirstItemPos = -1;

    public ListAnimatorHelper(View header)
    {
        // Measure(0, 0) uses unspecified measure specs so MeasuredHeight is known before layout;
        // the hide animator uses it as its target offset.
        header.Measure(0, 0);
        _header = header;
    }

    /// <summary>
    /// Called lazily from HandleScroll. When HandleScroll cancels one animator and then starts the
    /// other, the cancel handler runs first and the start handler then sets the new in-progress
    /// state.
    /// </summary>
    private void SetupAnimators()
    {
        _sortFilterHeaderReturnAnimator = ObjectAnimator.OfFloat(_header, "translationY", 0);
        _sortFilterHeaderReturnAnimator.AnimationStart += (s, e) => { _state = AnimationState.Returning; };
        _sortFilterHeaderReturnAnimator.AnimationEnd += (s, e) => { _state = AnimationState.OnScreen; };
        _sortFilterHeaderReturnAnimator.AnimationCancel += (s, e) => { _state = AnimationState.OffScreen; };

        _sortFilterHeaderHideAnimator = ObjectAnimator.OfFloat(_header, "translationY", -_header.MeasuredHeight);
        _sortFilterHeaderHideAnimator.AnimationStart += (s, e) => { _state = AnimationState.Hiding; };
        _sortFilterHeaderHideAnimator.AnimationEnd += (s, e) => { _state = AnimationState.OffScreen; };
        _sortFilterHeaderHideAnimator.AnimationCancel += (s, e) => { _state = AnimationState.OnScreen; };
    }

    public void HandleScroll(int currentYPos, RecyclerView recyclerView)
    {
        // Rebuilds both animators on first use, or when either animator's Java peer has been
        // released and its Handle is zero.
        if((_sortFilterHeaderReturnAnimator == null || _sortFilterHeaderReturnAnimator.Handle == IntPtr.Zero)
            || (_sortFilterHeaderHideAnimator == null || _sortFilterHeaderHideAnimator.Handle == IntPtr.Zero))
        {
            SetupAnimators();
        }

        LinearLayoutManager layoutManager = recyclerView.GetLayoutManager() as LinearLayoutManager;

        int firstItemPos = layoutManager.FindFirstVisibleItemPosition();

        // Check if user has stopped scrolling
        if (recyclerView.ScrollState == 0)
        {
            // When the list comes to rest, an off-screen header returns and a hiding one is
            // reversed; positions are re-recorded so the next scroll is measured from here.
            if (_state == AnimationState.OffScreen)
            {
                _sortFilterHeaderReturnAnimator.Start();
            }
            else if (_state == AnimationState.Hiding == true)
            {
                _sortFilterHeaderHideAnimator.Cancel();
                _sortFilterHeaderReturnAnimator.Start();
            }

            _previousYPos = currentYPos;
            _previousFirstItemPos = firstItemPos;

            return;
        }

        // Direction comes from the first visible item index; isOnFirstItem means the index has not
        // changed, in which case the Y values decide.
        bool isScrollingDown = firstItemPos > _previousFirstItemPos;
        bool isScrollingUp = firstItemPos < _previousFirstItemPos;
        bool isOnFirstItem = firstItemPos == _previousFirstItemPos;

        bool isScrollingPastThreshold = System.Math.Abs(firstItemPos - _previousFirstItemPos) >= _scrollThreshhold;

        switch (_state)
        {
            // Offscreen
            case AnimationState.OffScreen:
                // Off screen, the threshold is measured on the Y value instead. For example, a
                // previous Y of 40 and a current Y of 37 give 3, which passes, and a falling Y
                // starts the return even without an index change.
                isScrollingPastThreshold = System.Math.Abs(_previousYPos - currentYPos) >= _scrollThreshhold;

                if (isScrollingPastThreshold)
                {
                    // Start animating if scrolling up or scrolling down away from threshold to prevent showing and
                    // hiding the bar multiple times
                    if (isScrollingUp || (!SortBarIsReturning && _previousYPos > currentYPos))
                    {
                        _sortFilterHeaderReturnAnimator.Start();
                    }
                }
                break;

            // Onscreen
            case AnimationState.OnScreen:
                // Example: the previous first item is 3 and the current one is 5, so the gap of 2
                // passes and counts as scrolling down, and the header hides.
                if (isScrollingPastThreshold)
                {
                    // Start animating if scrolling down or scrolling down below threshold
                    if (isScrollingDown || (!SortBarIsHiding && isOnFirstItem == true && currentYPos < _previousYPos))
                    {
                        _sortFilterHeaderHideAnimator.Start();
                    }
                }
                break;

            case AnimationState.Returning:
                if (isScrollingPastThreshold)
                {
                    // Start animating if scrolling down OR if scrolling down below threshold
                    if (isScrollingDown || (isOnFirstItem && currentYPos < _previousYPos))
                    {
                        _sortFilterHeaderReturnAnimator.Cancel();
                        _sortFilterHeaderHideAnimator.Start();
                    }
                }
                break;

            case AnimationState.Hiding:
                if (isScrollingPastThreshold)
                {
                    // Start animating if scrolling up or scrolling up past threshold
                    if (isScrollingUp || (isOnFirstItem && currentYPos > _previousYPos))
                    {
                        _sortFilterHeaderHideAnimator.Cancel();
                        _sortFilterHeaderReturnAnimator.Start();
                    }
                }
                break;
        }

        // Positions are kept until a move passes the threshold, so small steps add up: moving from
        // item 3 to 4 and then to 5 triggers on the second event.
        if (isScrollingPastThreshold)
        {
            _previousFirstItemPos = firstItemPos;
            _previousYPos = currentYPos;
        }
    }
}
