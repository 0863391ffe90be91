/*
 * Hosts one element in a vertical Android layout, with a header view on top and a frame below that
 * holds a view built for the element's type. Setting Element moves the weak PropertyChanged
 * subscription to the new element, sets the visibility of the container, header and frame from
 * IsVisible, HasHeader and IsCollapsed, and then fills the frame. Later property changes adjust
 * those visibilities or call UpdateElement, which builds a view only once the element reports
 * HasLoaded and the frame is empty. Window attach and detach add and remove the handler, and
 * _propertyAttached stops it from being added twice.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Charts;
using WelriVio.Framework.UI.Elements.Calendars;
using WelriVio.Framework.UI.Elements.Charts;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Framework.UI.Elements.ImageViewers;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.Framework.UI.Elements.Maps;
using WelriVio.Framework.UI.Elements.Markdown;
using WelriVio.Framework.UI.Elements.ProcessViewer;
using WelriVio.Framework.UI.Elements.Selectors;
using WelriVio.Framework.UI.Elements.StateIndicator;
using WelriVio.Framework.UI.Images;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    internal sealed class ElementContainer : LinearLayout
    {
        /// <summary>
        /// True while Element_PropertyChanged is subscribed on the current element, so that
        /// OnAttachedToWindow and OnElementChanged do not both add it.
        /// </summary>
        private bool _propertyAttached;
        private ElementBase _element;
        
        private readonly ElementHeaderView _header;
        private readonly FrameLayout _elementParent;

        public ElementBase Element
        {
            get { return _element; }
            set
            {
                var oldValue = _element;

                // Assigning the element already held does nothing, so the frame's existing view is
                // kept rather than rebuilt.
                if (oldValue != value)
                {
                    _element = value;
                    OnElementChanged(oldValue, value);
                }
            }
        }

        public ElementContainer(Context context) : base(context)
        {
            Orientation = Android.Widget.Orientation.Vertical;
            SetBackgroundColor(UmaColor.FromGraniteToken("granite-color-background").ToUIColor());
            Elevation = 3;

            _header = new ElementHeaderView(context);
            // A weight of 0 with wrap-content height makes the header take only the height it
            // needs.
            var layoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0);
            _header.LayoutParameters = layoutParams;
            _header.SetBackgroundColor(UmaColor.FromGraniteToken("granite-color-background-variant").ToUIColor());
            _header.SetHeaderTextColor(UmaColor.FromGraniteToken("granite-color-text").ToUIColor());
            _header.SetHeaderTextSize(16);
            _header.SetHeaderTypeface(Typeface.DefaultBold);
            AddView(_header);
            
            _elementParent = new FrameLayout(context);
            var layoutParams2 = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0);
            _elementParent.LayoutParameters = layoutParams2;
            AddView(_elementParent);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            
            // Re-adds the handler that OnDetachedFromWindow removed. The flag skips this when the
            // element was set before attach, because OnElementChanged has already subscribed.
            if (Element != null && !_propertyAttached)
            {
                Element.WeakPropertyChanged += Element_PropertyChanged;
                _propertyAttached = true;
            }
        }

        protected override void OnDetachedFromWindow()
        {
            if (Element != null)
            {
                // An off-screen container stops reacting to the element; the handler comes back on
                // the next attach.
                Element.WeakPropertyChanged -= Element_PropertyChanged;
                _propertyAttached = false;
            }

            base.OnDetachedFromWindow();
        }

        private void OnElementChanged(ElementBase oldValue, ElementBase newValue)
        {
            if (oldValue != null)
            {
                // The flag is cleared here so the subscription check below runs for the new
                // element.
                oldValue.WeakPropertyChanged -= Element_PropertyChanged;
                _propertyAttached = false;
            }
            
            // The frame is emptied so UpdateElement's empty-frame check builds a view for the new
            // element instead of keeping the old one.
            _elementParent.RemoveAllViews();

            _header.Element = newValue;

            if (newValue != null && !_propertyAttached)
            {
                // These starting visibilities use the same rules the property handlers apply
                // later, so the view is correct before any change event arrives.
                Visibility = Element.IsVisible ? ViewStates.Visible : ViewStates.Gone;
                _header.Visibility = Element.HasHeader ? ViewStates.Visible : ViewStates.Gone;
                _elementParent.Visibility = Element.IsCollapsed ? ViewStates.Gone : ViewStates.Visible;
                
                newValue.WeakPropertyChanged += Element_PropertyChanged;
                _propertyAttached = true;
            }
            else
            {
                // Without an element, the whole container, header included, takes no space.
                Visibility = ViewStates.Gone;
            }
            
            // For a null element, or one not yet loaded, this only leaves the frame empty.
            UpdateElement();
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // An element that finishes loading gets its view built now; before that,
                // UpdateElement kept the frame empty.
                case "HasLoaded":
                    UpdateElement();
                    break;
                
                case "IsVisible":
                    Visibility = Element.IsVisible ? ViewStates.Visible : ViewStates.Gone;
                    // UpdateElement builds a view only when the frame is empty, so a view that
                    // already exists is kept.
                    UpdateElement();
                    break;
                
                case "IsCollapsed":
                    _elementParent.Visibility = Element.IsCollapsed ? ViewStates.Gone : ViewStates.Visible;
                    // A collapsed block with a header stays visible so the header can be used to
                    // expand it; without a header nothing would show, so the container is hidden.
                    // An element whose IsVisible is false stays hidden either way.
                    Visibility = !Element.IsVisible || (Element.IsCollapsed && !Element.HasHeader) ? ViewStates.Gone : ViewStates.Visible;
                    break;
                
                case "HasHeader":
                    _header.Visibility = Element.HasHeader ? ViewStates.Visible : ViewStates.Gone;
                    UpdateElement();
                    break;
            }
        }
        
        private void UpdateElement()
        {
            // Clearing the frame here means a later HasLoaded change builds a fresh view.
            if (Element == null || !Element.HasLoaded)
            {
                _elementParent.RemoveAllViews();
                return;
            }
            
            // At most one view is built while the frame holds one. A DisplayState change after
            // that does not swap a button view for a full view.
            if (_elementParent.ChildCount == 0)
            {
                var elementView = CreateElementView(Element);

                if (elementView != null)
                {
                    var layoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

                    if (elementView is GroupElementView)
                    {
                        // A group gets an 8 top margin when it has no header and 0 when the header
                        // sits above it. The bottom margin is 5 in both cases.
                        float topMargin = Element.HasHeader ? 0 : 8;
                        layoutParams.SetMarginDp(Context, 0, topMargin, 0, 5);
                    }
                    
                    if (elementView is CalendarElementView && DeviceInfo.Type == DeviceType.Phone)
                    {
                        // On a phone, showing a calendar locks the current activity to portrait;
                        // nothing in this class sets the orientation back.
                        _elementParent.GetCurrentActivity().RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                    }
                    
                    // These match-parent params replace the wrap-content, weight 0 params the
                    // frame got in the constructor.
                    _elementParent.LayoutParameters = layoutParams;
                    _elementParent.AddView(elementView);
                }
            }
        }

        /// <summary>
        /// Picks the view from the first type test that matches. For any other type it returns
        /// null, and UpdateElement then adds nothing, so the frame stays empty and a later call
        /// tries again.
        /// </summary>
        private View CreateElementView(ElementBase element)
        {
            if (element is MapElement mapElement)
            {
                // In Summary state a map is shown only as a button view, not as the full map.
                if (mapElement.DisplayState == ElementDisplayState.Summary)
                {
                    return new ButtonElementView(Context, mapElement);
                }

                return new MapElementView(Context, mapElement);
            }

            if (element is CalendarElement calendarElement)
            {
                // The toast service is resolved each time a calendar view is created and is passed
                // to that view.
                var toastService = Framework.Resolver.Resolve<IToastService>();
                return new CalendarElementView(Context, calendarElement, toastService);
            }
            
            if (element is GroupElement groupElement)
            {
                return new GroupElementView(Context, groupElement);
            }

            if (element is ProcessViewerElement processViewerElement)
            {
                return new ProcessViewerElementView(Context, processViewerElement);
            }
            
            if (element is SelectorElement selectorElement)
            {
                return new SelectorElementView(Context, selectorElement);
            }
            
            // Matches any subclass of MarkdownElementBase.
            if (element is MarkdownElementBase markdownElement)
            {
                return new MarkdownElementView(Context, markdownElement);
            }
            
            if (element is StateIndicatorElement stateIndicatorElement)
            {
                return new StateIndicatorElementView(Context, stateIndicatorElement);
            }
            
            if (element is ListElement listElement)
            {
                // As with maps, a list in Summary state becomes a button view.
                if (listElement.DisplayState == ElementDisplayState.Summary)
                {
                    return new ButtonElementView(Context, listElement);
                }

                // The list takes the container's NestedScrollingEnabled value as it is when the
                // view is created.
                return new ListElementView(Context, listElement) { NestedScrollingEnabled = NestedScrollingEnabled };
            }

            if (element is LineChartElement lineChartElement)
            {
                return new LineChartElementView(Context, lineChartElement);
            }
            
            if (element is FileSelectorElement fileSelectorElement)
            {
                return new FileSelectorElementView(Context, fileSelectorElement);
            }
            
            if (element is ImageViewerElement imageViewerElement)
            {
                return new ImageViewerElementView(Context, imageViewerElement);
            }

            return null;
        }
    }
}
