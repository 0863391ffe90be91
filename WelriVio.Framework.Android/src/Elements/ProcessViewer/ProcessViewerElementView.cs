/*
 * Builds the native view for a staged process viewer. It has a header with previous and next
 * controls around the current stage title, a segmented control with one segment per stage coloured
 * by status, and then one container per content element. The constructor registers the view on the
 * shared element and runs Initialize, which builds the layout and then LoadAllContent. Loading
 * fetches data and stages, rebuilds the segments and content containers, loads the current stage,
 * and refreshes navigation and visibility. Stage state (StageIndex, StageNames, StageStatuses,
 * ActiveStage) lives on the element. The button handlers change it, reload the stage and repaint
 * the navigator.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;
using Syncfusion.Android.Buttons;
using ElementBase = WelriVio.Framework.UI.Elements.ElementBase;
using ElementContainer = WelriVio.Framework.UI.Elements.ElementContainer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelriVio.UI.Icons;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements.ProcessViewer
{
    
    /// <summary>
    /// Vertical layout whose children are the header at index 0, the segmented control at index 1,
    /// and the content containers from index 2 onward.
    /// </summary>
    public class ProcessViewerElementView : LinearLayout, IProcessViewerElement
    {
        #region Fields

        private Context _context;
        private ProcessViewerElement _processViewerElement;
        private SfSegmentedControl _segmentedControl;
        private TextView _stageTitle;
        private Button _previousButton;
        private Button _nextButton;
        private ImageButton _previousImage;
        private ImageButton _nextImage;
        
        /// <summary>
        /// Names of the neighbouring stages; null means there is no neighbour on that side, and
        /// UpdateNavigator then hides and disables that side's controls.
        /// </summary>
        private string _previousStage;
        private string _nextStage;
        /// <summary>
        /// Number of content containers appended after the header and segmented control;
        /// LoadAllContent uses it to remove exactly those children before rebuilding.
        /// </summary>
        public int ContentCount { get; private set; }
        private IThemeService _themeService;

        #endregion
        public ProcessViewerElementView(Context context, ProcessViewerElement processViewerElement) : base(context)
        {
            _context = context;
            _processViewerElement = processViewerElement;
            // Back-reference so the element can reach this native view through
            // IProcessViewerElement.
            _processViewerElement.NativeProcessViewerElement = this;
            Initialize();
        }
        private void Initialize()
        {
            Orientation = Android.Widget.Orientation.Vertical;
            // Full width, height wrapped to content, weight 0.
            LayoutParams mainParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0.0f);
            LayoutParameters = mainParams;
            Resolver.TryResolve<IThemeService>(out IThemeService themeService);
            _themeService = themeService;
            
            var headContainer = new RelativeLayout(Context);
            var rowContainer = new LinearLayout(Context);
            _previousImage = new ImageButton(Context);
            _nextImage = new ImageButton(Context);
            _previousButton = new Button(Context);
            _nextButton = new Button(Context);
            _stageTitle = new TextView(Context);
            var separator = new View(Context);

            _segmentedControl = new SfSegmentedControl(Context);
            // Ids are needed because the row container is positioned with RightOf and LeftOf rules
            // that refer to these two image buttons by id.
            _previousImage.Id = View.GenerateViewId();
            _nextImage.Id = View.GenerateViewId();

            // Both carets use the weak text colour from the theme service, rendered at 20 by 20.
            _previousImage.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretLeft, _themeService.GetBrandingColorOrGraniteColor(BrandElement.Text, "granite-color-text-weak").ToUIColor()).ToDrawable(20, 20));
            _nextImage.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretRight, _themeService.GetBrandingColorOrGraniteColor(BrandElement.Text, "granite-color-text-weak").ToUIColor()).ToDrawable(20, 20));
            _previousImage.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _nextImage.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _stageTitle.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _previousButton.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _nextButton.SetBackgroundColor(UmaColors.Transparent.ToUIColor());

            _stageTitle.Gravity = GravityFlags.Center;
            _stageTitle.TextSize = 16f;
            _stageTitle.SetTextColor(_themeService.GetBrandingColorOrGraniteColor(BrandElement.Text, "granite-color-text").ToUIColor());
            _stageTitle.SetTypeface(null, TypefaceStyle.Bold);
            _stageTitle.SetAllCaps(true);

            _previousButton.SetTextColor(_themeService.GetBrandingColorOrGraniteColor(BrandElement.Text, "granite-color-text-weak").ToUIColor());
            _previousButton.TextSize = 14f;
            _previousButton.Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
            // The previous label is truncated at its start and the next label at its end, so a
            // long stage name loses its outer part and keeps the part nearest the title.
            _previousButton.Ellipsize = TextUtils.TruncateAt.Start;
            _previousButton.SetTypeface(null, TypefaceStyle.Normal);
            _previousButton.SetAllCaps(true);
            _previousButton.Click += PreviousButton_Click;

            _nextButton.SetTextColor(_themeService.GetBrandingColorOrGraniteColor(BrandElement.Text, "granite-color-text-weak").ToUIColor());
            _nextButton.TextSize = 14f;
            _nextButton.Gravity = GravityFlags.End | GravityFlags.CenterVertical;
            _nextButton.Ellipsize = TextUtils.TruncateAt.End;
            _nextButton.SetTypeface(null, TypefaceStyle.Normal);
            _nextButton.SetAllCaps(true);
            _nextButton.Click += NextButton_Click;

            DisplayMetrics metrics = Resources.DisplayMetrics;

            // The header height (140) and the segmented control margins (20 and 10) are raw
            // pixels, while the segmented control height is scaled: at density 2 it is 16 × 2 = 32
            // px.
            RelativeLayout.LayoutParams headContainerParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, 140);
            headContainer.LayoutParameters = headContainerParams;
            headContainer.Elevation = 8;

            LinearLayout.LayoutParams segmentedControlParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(16 * metrics.Density));
            segmentedControlParams.SetMargins(0, 20, 0, 10);
            _segmentedControl.LayoutParameters = segmentedControlParams;

            RelativeLayout.LayoutParams previousImageParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.MatchParent);
            previousImageParams.AddRule(LayoutRules.AlignParentLeft);
            _previousImage.LayoutParameters = previousImageParams;

            RelativeLayout.LayoutParams nextImageParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.MatchParent);
            nextImageParams.AddRule(LayoutRules.AlignParentRight);
            _nextImage.LayoutParameters = nextImageParams;

            // The row stretches between the two caret buttons, so its text sits between the
            // arrows.
            RelativeLayout.LayoutParams rowParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.MatchParent);
            rowParams.AddRule(LayoutRules.RightOf, _previousImage.Id);
            rowParams.AddRule(LayoutRules.LeftOf, _nextImage.Id);
            rowContainer.LayoutParameters = rowParams;
            // The two buttons each take weight 0.5 of this sum, and the title has no weight, so
            // the buttons split the space left beside the title equally.
            rowContainer.WeightSum = 1.0f;
            rowContainer.Orientation = Android.Widget.Orientation.Horizontal;

            LinearLayout.LayoutParams stageTitleParams = new LinearLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, LayoutParams.MatchParent);
            _stageTitle.LayoutParameters = stageTitleParams;
            
            separator.LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, (int)(1 * metrics.Density));
            separator.SetBackgroundColor(Color.Transparent);

            LinearLayout.LayoutParams previousButtonParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent, 0.5f);
            _previousButton.LayoutParameters = previousButtonParams;

            LinearLayout.LayoutParams nextButtonParams = new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent, 0.5f);
            _nextButton.LayoutParameters = nextButtonParams;

            // The order of these calls sets the left-to-right order previous, title, next. It also
            // makes the header child 0 and the segmented control child 1, which the RemoveViews(2,
            // …) call in LoadAllContent depends on.
            rowContainer.AddView(_previousButton);
            rowContainer.AddView(_stageTitle);
            rowContainer.AddView(_nextButton);
            headContainer.AddView(_previousImage);
            headContainer.AddView(_nextImage);
            headContainer.AddView(rowContainer);
            this.AddView(headContainer);
            this.AddView(_segmentedControl);

            // LoadAllContent is async void, so Initialize and the constructor return before data
            // and stages have loaded.
            LoadAllContent();
        }
        

        private async void NextButton_Click(object sender, EventArgs e)
        {
            // Disabled until UpdateNavigator runs, so a second tap cannot move past the last stage.
            _nextButton.Enabled = false;
            // The index is advanced before the stage loads, and UpdateNavigator re-enables the
            // button afterwards only if a next stage still exists.
            _processViewerElement.StageIndex += 1;
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
            UpdateNavigator();
        }

        private async void PreviousButton_Click(object sender, EventArgs e)
        {
            // Disabled until UpdateNavigator runs, so a second tap cannot move before the first stage.
            _previousButton.Enabled = false;
            // Mirrors the next handler: the index is decremented, the stage is loaded, and the
            // navigator is refreshed.
            _processViewerElement.StageIndex -= 1;
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
            UpdateNavigator();
        }

        /// <summary>
        /// Full reload of data, stages, segments and content views, then the stage at the current
        /// StageIndex is shown. Because this method is async void, callers cannot await it, and
        /// exceptions are not returned to them.
        /// </summary>
        public async void LoadAllContent()
        {
            await _processViewerElement.LoadData();
            await _processViewerElement.GetStages();
            // The element's group and list collections are cleared so the rebuild below does not
            // leave entries from an earlier load.
            _processViewerElement.Groups.Clear();
            _processViewerElement.Lists.Clear();
            
            SetupSegmentedControl();
            
            if(ContentCount > 0)
            {
                // Start at index 2 to skip the header and segmented control and remove only the
                // previous content containers.
                this.RemoveViews(2, ContentCount);
            }
            
            ContentCount = 0;
            
            foreach (CpiElementContent elementContent in _processViewerElement.ProcessViewer.Content)
            {
                // One element is created per content entry of the process viewer, using the
                // element's projection name.
                var contentView = _processViewerElement.ElementCreator.CreateElement(_processViewerElement.ProjectionName, elementContent);
                
                ElementContainer container = new ElementContainer(this.Context);
                
                // A group is attached only when its binding name equals the process viewer's name;
                // otherwise the container stays empty but is still added.
                if (contentView is GroupElement grp)
                {
                    if(elementContent.Binding.BindName == _processViewerElement.ProcessViewer.Name)
                    {
                        grp.InProcessViewer = true;
                        grp.PageData = _processViewerElement.ContentPageData;
                        _processViewerElement.Groups.Add(grp);
                        container.Element = grp;
                    }
                }

                if(contentView is ListElement list)
                {
                    // A list is attached only when its binding has a property, and it is forced
                    // into List display state.
                    if(elementContent.Binding.Property != null)
                    {
                        list.DisplayState = ElementDisplayState.List;
                        list.InProcessViewer = true;
                        list.PageData = _processViewerElement.ContentPageData;
                        _processViewerElement.Lists.Add(list);
                        container.Element = list;
                    }    
                }
                
                LayoutParams containerParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                container.LayoutParameters = containerParams;
                
                this.AddView(container);
                // Every container is counted, including empty ones, so the count always matches
                // the children removed on the next reload.
                ContentCount += 1;
            }

            // The stage is loaded only after all groups and lists have been registered on the
            // element.
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
            UpdateNavigator();
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // Gone removes the whole viewer from layout rather than leaving blank space.
            this.Visibility = _processViewerElement.ProcessViewer.Visible ? ViewStates.Visible : ViewStates.Gone;
        }

        private void UpdateNavigator()
        {
            // Example with three stages: at StageIndex 0 previous is null; at 1 previous is name 0
            // and next is name 2; at 2 next is null. With no stages, the Count > 0 checks leave
            // next and title null.
            _previousStage = _processViewerElement.StageIndex != 0 ? _processViewerElement.StageNames[_processViewerElement.StageIndex - 1].Value : null;
            _nextStage = _processViewerElement.StageIndex != _processViewerElement.StageNames.Count - 1 ? _processViewerElement.StageNames.Count > 0 ? _processViewerElement.StageNames[_processViewerElement.StageIndex + 1].Value : null : null;
            _stageTitle.Text = _processViewerElement.StageNames.Count > 0 ? _processViewerElement.StageNames[_processViewerElement.StageIndex].Value : null;
            if(_previousStage == null)
            {
                // Invisible rather than Gone keeps the hidden side's space, so the row keeps its
                // layout.
                _previousImage.Visibility = ViewStates.Invisible;
                _previousButton.Visibility = ViewStates.Invisible;
                _previousButton.Enabled = false;
            }
            else
            {
                _previousImage.Visibility = ViewStates.Visible;
                _previousButton.Visibility = ViewStates.Visible;
                _previousButton.Enabled = true;
                _previousButton.Text = _previousStage;
            }
           

            if(_nextStage == null)
            {
                _nextImage.Visibility = ViewStates.Invisible;
                _nextButton.Visibility = ViewStates.Invisible;
                _nextButton.Enabled = false;
            }
            else
            {
                _nextImage.Visibility = ViewStates.Visible;
                _nextButton.Visibility = ViewStates.Visible;
                _nextButton.Enabled = true;
                _nextButton.Text = _nextStage;

            }
            // Segment colours depend on StageIndex, so they are refreshed on every navigation.
            UpdateSegmentedControl();
        }

        /// <summary>
        /// Selects the viewed stage and recolours it by status. The indicator is first reset to the
        /// neutral colour. For the active stage that is not complete: the indicator turns info if
        /// it is being viewed, otherwise its segment background does. Complete stages use ok
        /// colours the same way. Other segments keep their setup colours. Example: ActiveStage 1,
        /// StageIndex 0, statuses COMPLETE, CURRENT, PENDING gives an ok indicator on segment 0, an
        /// info background on segment 1, and segment 2 unchanged.
        /// </summary>
        public void UpdateSegmentedControl()
        {
            _segmentedControl.SelectedIndex = _processViewerElement.StageIndex;
            _segmentedControl.SelectionIndicatorSettings.Color = UmaColor.FromGraniteToken("granite-color-border-hard").ToUIColor();
            // The cast relies on ItemsSource being the ObservableCollection of SfSegmentItem
            // assigned in SetupSegmentedControl.
            var items = (IEnumerator<SfSegmentItem>)_segmentedControl.ItemsSource.GetEnumerator();
            var index = 0;
            
            for(; items.MoveNext(); index++)
            {
                if(_processViewerElement.ActiveStage == index)
                {
                    // StageStatuses is read at the segment's index, so it must have at least as
                    // many entries as there are segments.
                    if (!"COMPLETE".Equals(_processViewerElement.StageStatuses[index].Value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if(index == _processViewerElement.StageIndex)
                        {
                            _segmentedControl.SelectionIndicatorSettings.Color = UmaColor.FromGraniteToken("granite-color-signal-info").ToUIColor();
                        } 
                        else
                        {
                            items.Current.BackgroundColor = UmaColor.FromGraniteToken("granite-color-background-info").ToUIColor();
                        }
                        // Skip the complete check below, since this stage has already been handled
                        // as the active one.
                        continue;
                    }
                }
                if("COMPLETE".Equals(_processViewerElement.StageStatuses[index].Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    if(index == _processViewerElement.StageIndex)
                    {
                        _segmentedControl.SelectionIndicatorSettings.Color = UmaColor.FromGraniteToken("granite-color-signal-ok").ToUIColor();
                    } 
                    else
                    {
                        items.Current.BackgroundColor = UmaColor.FromGraniteToken("granite-color-background-ok").ToUIColor();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the segments: one per stage, labelled with its zero-based index and coloured by
        /// status (COMPLETE ok, CURRENT info, anything else soft border). Every segment is
        /// disabled, so stages cannot be picked by tapping a segment.
        /// </summary>
        public void SetupSegmentedControl()
        {
            // With null StageNames this count is null, and the loop condition compares against
            // null, which is false, so no segments are added.
            _segmentedControl.VisibleSegmentsCount = _processViewerElement.StageNames?.Count;
            _segmentedControl.BackColor = Android.Graphics.Color.White;
            _segmentedControl.DisplayMode = SegmentDisplayMode.Text;
            _segmentedControl.BorderColor = Android.Graphics.Color.White;
            _segmentedControl.SegmentHeight = 15;
            _segmentedControl.FontColor = Android.Graphics.Color.Black;
            _segmentedControl.SegmentPadding = 8;
            _segmentedControl.SegmentBackgroundColor = Android.Graphics.Color.Transparent;
            _segmentedControl.ItemsSource = null;

            var itemSource = new ObservableCollection<SfSegmentItem>();

            for (int i = 0; i < _processViewerElement.StageNames?.Count; i++)
            {
                if ("COMPLETE".Equals(_processViewerElement.StageStatuses[i].Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    itemSource.Add(new SfSegmentItem() {
                        Text = i.ToString(),
                        FontColor = Android.Graphics.Color.Black,
                        BackgroundColor = UmaColor.FromGraniteToken("granite-color-background-ok").ToUIColor(),
                        IsEnabled = false });
                } 
                else if ("CURRENT".Equals(_processViewerElement.StageStatuses[i].Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    itemSource.Add(new SfSegmentItem() {
                        Text = i.ToString(),
                        FontColor = Android.Graphics.Color.Black,
                        BackgroundColor = UmaColor.FromGraniteToken("granite-color-background-info").ToUIColor(),
                        IsEnabled = false });
                }
                else 
                {
                    itemSource.Add(new SfSegmentItem() { 
                        Text = i.ToString(),
                        FontColor = Android.Graphics.Color.Black,
                        BackgroundColor = UmaColor.FromGraniteToken("granite-color-border-soft").ToUIColor(),
                        IsEnabled = false 
                    });
                }
            }

            _segmentedControl.ItemsSource = itemSource;

            // The neutral selection indicator drawn under the segment; UpdateSegmentedControl
            // recolours it for the viewed stage.
            SelectionIndicatorSettings selectionIndicatorSettings = new SelectionIndicatorSettings()
            {
                Color = UmaColor.FromGraniteToken("granite-color-border-hard").ToUIColor(),
                StrokeThickness = 3,
                Position = SelectionIndicatorPosition.Bottom
            };

            _segmentedControl.SelectionIndicatorSettings = selectionIndicatorSettings;
        }
    }
}
