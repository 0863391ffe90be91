/*
 * Builds an Android vertical layout for a ProcessViewerElement. It stacks a stage navigation bar,
 * a one-pixel divider, and then one container for each content child of the process viewer. The
 * bar shows a centered stage title between previous and next stage buttons, with caret arrows at
 * each edge. The constructor lays out the bar right away, and LoadAllContent then loads data and
 * stages on the element, creates the child elements and loads the current stage. The element holds
 * the shared StageIndex and StageNames: the click handlers move the index by one, and
 * UpdateNavigator reads both to set the title, button texts and visibility.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.Resolver;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    public class ProcessViewerElementView : LinearLayout
    {
        private Context _context;
        private ProcessViewerElement _processViewerElement;
        private TextView _stageTitle;
        private Button _previousButton;
        private Button _nextButton;
        private ImageButton _previousImage;
        private ImageButton _nextImage;
        /// <summary>
        /// These hold the names of the neighbouring stages as set by UpdateNavigator, or null when
        /// the current stage is first or last; a null value is what hides the matching arrow and
        /// button.
        /// </summary>
        private string _previousStage;
        private string _nextStage;

        // Constructor
        public ProcessViewerElementView(Context context, ProcessViewerElement processViewerElement) : base(context)
        {
            _context = context;
            _processViewerElement = processViewerElement;
            // Initialize reads _processViewerElement, so both fields are assigned before it runs.
            Initialize();
        }

        private void Initialize()
        {
            this.Orientation = Android.Widget.Orientation.Vertical;
            // Full parent width, height that wraps the content, and zero weight, so a LinearLayout
            // parent gives this view no extra space.
            this.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 0.0f);
            // The resolved theme service supplies every arrow and text color set below.
            Resolver.TryResolve(out IThemeService themeService);

            var relativeLayout = new RelativeLayout(this.Context);
            var leftContentLayout = new LinearLayout(this.Context);
            _previousImage = new ImageButton(this.Context);
            _nextImage = new ImageButton(this.Context);
            _previousButton = new Button(this.Context);
            _nextButton = new Button(this.Context);
            _stageTitle = new TextView(this.Context);
            var line = new View(this.Context);


            // The arrows need generated IDs because the center layout's RightOf and LeftOf rules
            // refer to them by ID; no other child is referenced that way.
            _previousImage.Id = View.GenerateViewId();
            _nextImage.Id = View.GenerateViewId();


            //Drawable Arrows
            _previousImage.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretLeft, themeService.GetBrandingColorOrGraniteColor(BrandElement.Process_Viewer, "granite-color-text-weak").ToUIColor()).ToDrawable(20, 20));
            _nextImage.SetImageDrawable(new UmaImageView(_context, IconUtils.CaretRight, themeService.GetBrandingColorOrGraniteColor(BrandElement.Process_Viewer, "granite-color-text-weak").ToUIColor()).ToDrawable(20, 20));

            //BackgroundColor
            _previousImage.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _nextImage.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _stageTitle.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _previousButton.SetBackgroundColor(UmaColors.Transparent.ToUIColor());
            _nextButton.SetBackgroundColor(UmaColors.Transparent.ToUIColor());



            // Text
            _stageTitle.Gravity = GravityFlags.Center;
            _stageTitle.TextSize = 16;
            _stageTitle.SetTextColor(themeService.GetBrandingColorOrGraniteColor(BrandElement.Process_Viewer, "granite-color-text").ToUIColor());
            _stageTitle.SetTypeface(null, TypefaceStyle.Bold);
            _stageTitle.SetAllCaps(true);

            _previousButton.SetTextColor(themeService.GetBrandingColorOrGraniteColor(BrandElement.Process_Viewer, "granite-color-text-weak").ToUIColor());
            _previousButton.TextSize = 14;
            _previousButton.Gravity = GravityFlags.Start | GravityFlags.CenterVertical;
            // Truncating at the start keeps the end of a long previous-stage name visible next to
            // the title; the next button truncates at the end to mirror this.
            _previousButton.Ellipsize = TextUtils.TruncateAt.Start;
            _previousButton.SetTypeface(null, TypefaceStyle.Normal);
            _previousButton.SetAllCaps(true);
            _previousButton.Click += PreviousButton_Click;


            _nextButton.SetTextColor(themeService.GetBrandingColorOrGraniteColor(BrandElement.Process_Viewer, "granite-color-text-weak").ToUIColor());
            _nextButton.TextSize = 14;
            _nextButton.Gravity = GravityFlags.End | GravityFlags.CenterVertical;
            _nextButton.Ellipsize = TextUtils.TruncateAt.End;
            _nextButton.SetTypeface(null, TypefaceStyle.Normal);
            _nextButton.SetAllCaps(true);
            _nextButton.Click += NextButton_Click;



            // LayoutParams
            RelativeLayout.LayoutParams relativeLayoutParams = new RelativeLayout.LayoutParams(LayoutParams.MatchParent, 140);
            // The bar is a fixed 140 pixels tall, because LayoutParams sizes are raw pixels, and
            // it spans the parent's width.
            relativeLayout.LayoutParameters = relativeLayoutParams;
            // Elevation raises the bar above the divider and the content so that it casts a
            // shadow.
            relativeLayout.Elevation = 8.0f;

            RelativeLayout.LayoutParams leftParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            leftParams.AddRule(LayoutRules.AlignParentLeft);
            _previousImage.LayoutParameters = leftParams;

            RelativeLayout.LayoutParams rightParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            rightParams.AddRule(LayoutRules.AlignParentRight);
            _nextImage.LayoutParameters = rightParams;

            RelativeLayout.LayoutParams centerParams = new RelativeLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            // These two rules stretch the center layout across the gap between the two arrows,
            // whatever their widths.
            centerParams.AddRule(LayoutRules.RightOf, _previousImage.Id);
            centerParams.AddRule(LayoutRules.LeftOf, _nextImage.Id);
            leftContentLayout.LayoutParameters = centerParams;
            // With WeightSum 1 and a weight of 0.5 on each button, the space left after the
            // title's own width is shared equally by the two buttons. The title takes only its
            // wrapped width and gets no share.
            leftContentLayout.WeightSum = 1f;
            leftContentLayout.Orientation = Android.Widget.Orientation.Horizontal;

            LayoutParams textViewParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            _stageTitle.LayoutParameters = textViewParams;

            // Divider one pixel high, placed under the bar.
            line.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 1);

            LinearLayout.LayoutParams layoutParamsPrevious = new LinearLayout.LayoutParams(LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 0.5f);
            _previousButton.LayoutParameters = layoutParamsPrevious;

            LinearLayout.LayoutParams layoutParamsNext = new LinearLayout.LayoutParams(LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, 0.5f);
            _nextButton.LayoutParameters = layoutParamsNext;


            // Adding View
            leftContentLayout.AddView(_previousButton);
            leftContentLayout.AddView(_stageTitle);
            leftContentLayout.AddView(_nextButton);

            relativeLayout.AddView(_previousImage);
            relativeLayout.AddView(_nextImage);
            relativeLayout.AddView(leftContentLayout);


            // The bar and the divider are added first, so the containers that LoadAllContent
            // appends later appear beneath them.
            this.AddView(relativeLayout);
            this.AddView(line);
            // LoadAllContent is async void and is not awaited, so Initialize and the constructor
            // return before data and stages have loaded.
            LoadAllContent();

        }

        /// <summary>
        /// StageIndex is raised before loading unless it is already the last stage. The button is only enabled when
        /// a next stage exists, so the index stays below StageNames.Count while clicks follow
        /// UpdateNavigator.
        /// </summary>
        private async void NextButton_Click(object sender, System.EventArgs e)
        {
            if (_processViewerElement.StageIndex >= _processViewerElement.StageNames.Count - 1)
                return;
            _processViewerElement.StageIndex++;
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
            // The navigator updates only after the new stage has loaded, so the title and button
            // texts change once its content is in.
            UpdateNavigator();
        }

        /// <summary>
        /// Mirror of the next handler: the index is lowered unless it is already the first stage, so
        /// it does not go below zero through this path.
        /// </summary>
        private async void PreviousButton_Click(object sender, System.EventArgs e)
        {
            if (_processViewerElement.StageIndex <= 0)
                return;
            _processViewerElement.StageIndex--;
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
            UpdateNavigator();
        }

        private async void LoadAllContent()
        {
            // Data and then stages are awaited in this order; StageNames must be filled before
            // UpdateNavigator indexes into it.
            await _processViewerElement.LoadData();
            await _processViewerElement.GetStages();

            // Each content child of the process viewer gets its own container in this view, in
            // content order.
            foreach (CpiElementContent child in _processViewerElement.ProcessViewer.Content)
            {
                var content = _processViewerElement.ElementCreator.CreateElement(_processViewerElement.ProjectionName, child);
                var container = new ElementContainer(this.Context);

                if (content is GroupElement group)
                {
                    // A group is attached only when its binding name equals the process viewer's
                    // name. It then shares ContentPageData and is recorded in the element's
                    // Groups.
                    if (child.Binding.BindName == _processViewerElement.ProcessViewer.Name)
                    {
                        group.PageData = _processViewerElement.ContentPageData;
                        _processViewerElement.Groups.Add(group);
                        container.Element = group;
                    }
                }
                if (content is ListElement list)
                {
                    // A list is attached only when its binding names a property. It starts in the
                    // PeekDown state, shares ContentPageData and is recorded in Lists.
                    if (child.Binding.Property != null)
                    {
                        list.DisplayState = ElementDisplayState.PeekDown;
                        list.PageData = _processViewerElement.ContentPageData;
                        _processViewerElement.Lists.Add(list);
                        container.Element = list;
                    }
                }

                LinearLayout.LayoutParams paramsCpis = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                container.LayoutParameters = paramsCpis;
                this.AddView(container);
            }

            // Here the navigator is set before the current stage loads, the reverse of the click
            // handlers, so the bar shows stage names while the first stage's content is still
            // loading.
            UpdateNavigator();
            await _processViewerElement.LoadStage(_processViewerElement.StageIndex);
        }

        private void UpdateNavigator()
        {
            // For example, with three stages and StageIndex 0, the previous name is null and the
            // next is StageNames[1]; with StageIndex 2, the previous is StageNames[1] and the next
            // is null.
            _previousStage = _processViewerElement.StageIndex != 0 ? _processViewerElement.StageNames[_processViewerElement.StageIndex - 1].Value : null;
            _nextStage = _processViewerElement.StageIndex != _processViewerElement.StageNames.Count - 1 ? _processViewerElement.StageNames[_processViewerElement.StageIndex + 1].Value : null;
            _stageTitle.Text = _processViewerElement.StageNames[_processViewerElement.StageIndex].Value;

            if (_previousStage == null)
            {
                // Invisible rather than Gone keeps the space of the hidden arrow and button, so
                // the title does not shift at the first or last stage.
                _previousImage.Visibility = ViewStates.Invisible;
                _previousButton.Visibility = ViewStates.Invisible;
                // Disabling the button as well as hiding it stops a click from arriving while
                // there is no stage to move to.
                _previousButton.Enabled = false;
            }
            else
            {
                _previousImage.Visibility = ViewStates.Visible;
                _previousButton.Visibility = ViewStates.Visible;
                _previousButton.Enabled = true;
                // The button text is set only when a neighbour exists, so a hidden button keeps
                // its last text.
                _previousButton.Text = _previousStage;
            }

            if (_nextStage == null)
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
        }

    }
}
