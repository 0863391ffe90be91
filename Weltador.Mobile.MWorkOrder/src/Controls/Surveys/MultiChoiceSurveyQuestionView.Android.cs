/*
 * Builds an Android survey question view where the user picks several choices from a grid of
 * tappable tiles, up to the question's maximum. Resolver.BuildUp in the constructor runs the
 * injection method Initialize, which adds a hint, the tile grid and the continue button. Tapping a
 * tile toggles it in _selectedChoices and changes its color. PopulateAnswer seeds that selection
 * from earlier or default data and needs _choiceViews, which CreateView fills first.
 * MultiChoiceView places the tiles in equal-width columns, one column per 150 dp of width, with at
 * least one column.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework;
using WelriVio.UI.Services;
using Unity;
using Strings = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Controls.Surveys
{
    public class MultiChoiceControlView : SurveyQuestionView
    {
        private IDialogService _dialogService;
        /// <summary>
        /// Kept in tap order, and that order carries into MultiChoiceSelections.
        /// </summary>
        private List<SurveyAltItemRow> _selectedChoices = new List<SurveyAltItemRow>();
        /// <summary>
        /// Indexed like Question.Choices. It stays null until CreateView runs, and PopulateAnswer
        /// colors tiles through it.
        /// </summary>
        private View[] _choiceViews;

        public MultiChoiceControlView(Context context, QuestionData question, AnswerData previousAnswer)
            : base(context, question, previousAnswer)
        {
            // Unity's BuildUp calls the [InjectionMethod] Initialize, so the view content is built
            // during construction, after the base constructor.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(IDialogService dialog)
        {
            _dialogService = dialog;

            ContentLayout.AddView(new TextView(Context) { Text = string.Format(Strings.PleaseSelectAMaximumOfNItems, Question.MaxChoiceAnswersToSelect) });

            ContentLayout.AddView(CreateView());

            ContinueButton.Click += ContinueButton_Click;
            ContinueButton.Visibility = ViewStates.Visible;
            ContentLayout.AddView(ContinueButton);
        }

        /// <summary>
        /// An optional question with nothing picked clears Answer. Going over the maximum shows an
        /// alert and leaves Answer unchanged. Any other case sets a completed answer holding each
        /// selection's ItemNo.
        /// </summary>
        private async void ContinueButton_Click(object sender, EventArgs e)
        {
            if (Question.IsOptional && _selectedChoices.Count == 0)
            {
                Answer = null;
                return;
            }

            // Example: with a maximum of 2 and 3 tiles picked, the alert is shown and no answer is
            // set.
            if (_selectedChoices.Count > Question.MaxChoiceAnswersToSelect)
            {
                await _dialogService.Alert(Strings.TooManyAnswers, string.Format(Strings.PleaseSelectAMaximumOfNItems, Question.MaxChoiceAnswersToSelect), false);

                return;
            }

            this.Answer = new AnswerData
            {
                IsCompleted = true,
                MultiChoiceSelections = _selectedChoices.Select(x => x.ItemNo).ToList()
            };
        }

        /// <summary>
        /// Runs the same checks as the continue handler but shows no alert. Over the maximum it
        /// returns null, and an optional empty selection also sets Answer to null.
        /// </summary>
        public override AnswerData GetPreSavedAnswer()
        {
            if (Question.IsOptional && _selectedChoices.Count == 0)
            {
                Answer = null;
                return null;
            }

            if (_selectedChoices.Count > Question.MaxChoiceAnswersToSelect)
            {
                return null;
            }

            return new AnswerData
            {
                IsCompleted = true,
                MultiChoiceSelections = _selectedChoices.Select(x => x.ItemNo).ToList()
            };
        }

        /// <summary>
        /// The tile's Tag holds its index into Question.Choices, set in CreateView. A second tap on
        /// the same tile removes it from the selection again.
        /// </summary>
        private void ItemClicked(object sender, EventArgs e)
        {
            if (sender is View v)
            {
                var selectedChoice = Question.Choices[(int)v.Tag];
                if (!_selectedChoices.Contains(selectedChoice))
                {
                    _selectedChoices.Add(selectedChoice);
                    v.SetBackgroundColor(Color.LightGreen);
                }
                else
                {
                    _selectedChoices.Remove(selectedChoice);
                    v.SetBackgroundColor(Color.Transparent);
                }

                // Continue stays disabled until something is selected, unless the question is
                // optional.
                ContinueButton.Enabled = _selectedChoices.Count > 0 || Question.IsOptional;
            }
        }

        private View CreateView()
        {
            // Converts dp to pixels: 6 dp at density 2 gives 12 px.
            var choiceMargin = (int)(6 * Resources.DisplayMetrics.Density);
            var textSideMargin = (int)(8 * Resources.DisplayMetrics.Density);
            var textTopBottomMargin = (int)(8 * Resources.DisplayMetrics.Density);
            // Resolves the theme's borderless selectable background to use as each tile's
            // touch-feedback foreground. Recycle releases the TypedArray once the id has been
            // read.
            var attrs = new int[] { Resource.Attribute.selectableItemBackgroundBorderless };
            var ta = Context.ObtainStyledAttributes(attrs);
            var selectableBackgroundResource = ta.GetResourceId(0, 0);
            ta.Recycle();

            var layout = new MultiChoiceView(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };

            _choiceViews = new View[Question.Choices.Length];

            Question.Choices.Each((choice, i) =>
            {
                var frame = new FrameLayout(this.Context)
                {
                    LayoutParameters = new ViewGroup.MarginLayoutParams(0, 0) { RightMargin = choiceMargin, LeftMargin = choiceMargin, TopMargin = choiceMargin, BottomMargin = choiceMargin }
                };
                frame.Foreground = this.Context.GetDrawable(selectableBackgroundResource);
                // Lets ItemClicked map the tile back to its choice.
                frame.Tag = i;
                _choiceViews[i] = frame;
                frame.Click += ItemClicked;

                var textView = new TextView(this.Context)
                {
                    LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, FrameLayout.LayoutParams.WrapContent) { RightMargin = textSideMargin, LeftMargin = textSideMargin, TopMargin = textTopBottomMargin, BottomMargin = textTopBottomMargin, Gravity = GravityFlags.Center },
                    Text = choice.ItemDescription,
                    TextAlignment = TextAlignment.Gravity
                };
                frame.AddView(textView);
                layout.AddView(frame);
            });

            return layout;
        }

        /// <summary>
        /// Sources are used in priority order: the previous answer, then the default selections,
        /// then a numeric default answer. Their values are 1-based positions, so selection 3 maps
        /// to Choices[2] and its tile.
        /// </summary>
        internal override void PopulateAnswer()
        {
            base.PopulateAnswer();

            if (PreviousAnswer?.MultiChoiceSelections != null)
            {
                foreach (var i in PreviousAnswer.MultiChoiceSelections)
                {
                    _selectedChoices.Add(Question.Choices[i - 1]);
                    _choiceViews[i - 1]?.SetBackgroundColor(Color.LightGreen);
                }

                // With AutoComplete on, the previous answer is reused as it is, without building a
                // new one.
                if (AutoComplete)
                {
                    this.Answer = PreviousAnswer;
                }
            }
            else if (Question.DefaultMultiChoiceSelections != null)
            {
                foreach (var i in Question.DefaultMultiChoiceSelections)
                {
                    _selectedChoices.Add(Question.Choices[i - 1]);
                    _choiceViews[i - 1]?.SetBackgroundColor(Color.LightGreen);
                }
            }
            else
            {
                // DefaultAnswer must parse as a number. For example, "2" selects Choices[1].
                if (!string.IsNullOrEmpty(Question.DefaultAnswer) && long.TryParse(Question.DefaultAnswer, out var defaultId))
                {
                    _selectedChoices.Add(Question.Choices[defaultId - 1]);
                    _choiceViews[defaultId - 1]?.SetBackgroundColor(Color.LightGreen);
                }
            }

            ContinueButton.Enabled = _selectedChoices.Count > 0 || Question.IsOptional;
        }
    }

    /// <summary>
    /// A ViewGroup that arranges its children in rows of _columnCount tiles of equal width.
    /// </summary>
    internal class MultiChoiceView : ViewGroup
    {
        /// <summary>
        /// For example, 360 dp of width gives 360 / 150 = 2.4, which becomes 2 columns.
        /// </summary>
        private const int MaxColumnWidthDp = 150;

        /// <summary>
        /// Stays 2 until the first measure pass recalculates it.
        /// </summary>
        private int _columnCount = 2;

        public MultiChoiceView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Each row's height is the tallest child's measured height plus its vertical margins. Each
        /// child is then placed left to right, each after the previous child's right margin.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var yPosition = PaddingTop;
            for (var i = 0; i < ChildCount; i += _columnCount)
            {
                var maxBtm = 0;
                for (var j = 0; j < _columnCount && i + j < ChildCount; j++)
                {
                    var child = GetChildAt(i + j);
                    var measureBtm = child.MeasuredHeight;
                    if (child.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
                    {
                        measureBtm += marginLayoutParams.TopMargin;
                        measureBtm += marginLayoutParams.BottomMargin;
                    }
                    maxBtm = Math.Max(maxBtm, measureBtm);
                }

                var xPosition = PaddingLeft;
                for (var x = 0; x < _columnCount && i + x < ChildCount; x++)
                {
                    var child = GetChildAt(i + x);
                    int leftMargin = 0, topMargin = 0, bottomMargin = 0, rightMargin = 0;
                    if (child.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
                    {
                        leftMargin = marginLayoutParams.LeftMargin;
                        topMargin = marginLayoutParams.TopMargin;
                        bottomMargin = marginLayoutParams.BottomMargin;
                        rightMargin = marginLayoutParams.RightMargin;
                    }

                    // The bottom edge is set to the row's bottom minus the child's bottom margin,
                    // so shorter tiles stretch to match the tallest tile in the row.
                    child.Layout(xPosition + leftMargin, yPosition + topMargin, xPosition + leftMargin + child.MeasuredWidth, yPosition + maxBtm - bottomMargin);
                    xPosition += leftMargin + child.MeasuredWidth + rightMargin;
                }

                yPosition += maxBtm;
            }
        }

        /// <summary>
        /// Each child gets an exact width: the inner width split by the column count, minus its
        /// side margins. For example, 720 px in 2 columns with 6 px margins gives 360 - 12 = 348
        /// px.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            CalculateColumnCount(widthMeasureSpec);

            var width = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            var childState = 0;

            var rowMaxBtm = 0;

            var vPadding = PaddingBottom + PaddingTop;

            for (var i = 0; i < ChildCount; i++)
            {
                // At the start of each row, the previous row's height is added to the running
                // total.
                if (i % _columnCount == 0)
                {
                    vPadding += rowMaxBtm;
                    rowMaxBtm = 0;
                }

                var child = GetChildAt(i);
                var columnWidth = width / _columnCount;
                // Adds this view's vertical padding and the child's vertical margins.
                // GetChildMeasureSpec takes this value off the height available to the child.
                var hPadding = PaddingBottom + PaddingTop;
                if (child.LayoutParameters is ViewGroup.MarginLayoutParams marginLayoutParams)
                {
                    columnWidth -= marginLayoutParams.LeftMargin;
                    columnWidth -= marginLayoutParams.RightMargin;
                    hPadding += marginLayoutParams.TopMargin;
                    hPadding += marginLayoutParams.BottomMargin;
                }

                var childWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(columnWidth, MeasureSpecMode.Exactly);
                var childHeightMeasureSpec = GetChildMeasureSpec(heightMeasureSpec, hPadding, LayoutParams.WrapContent);
                child.Measure(childWidthMeasureSpec, childHeightMeasureSpec);
                childState = CombineMeasuredStates(childState, child.MeasuredState & MeasuredStateMask);

                rowMaxBtm = Math.Max(rowMaxBtm, (child.MeasuredHeight + hPadding));
            }

            // Adds the last row, which the loop never closes.
            vPadding += rowMaxBtm;

            var viewHeight = Math.Max(vPadding, SuggestedMinimumHeight);

            // Width is resolved from the spec with a wanted size of 0, so an exact spec decides
            // it. Height is the row total, but at least SuggestedMinimumHeight. The children's
            // measured states are merged into both results.
            SetMeasuredDimension(ResolveSizeAndState(0, widthMeasureSpec, childState), ResolveSizeAndState(viewHeight, heightMeasureSpec, childState << MeasuredHeightStateShift));
        }

        /// <summary>
        /// Turns the pixel width into dp and floors it per 150 dp, with a minimum of one. For
        /// example, 1080 px at density 3 is 360 dp, giving 2 columns, and 200 dp gives 1.
        /// </summary>
        private void CalculateColumnCount(int widthMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var widthDp = (float)(width / Resources.DisplayMetrics.Density);
            _columnCount = Math.Max((int)(widthDp / MaxColumnWidthDp), 1);
        }
    }
}
