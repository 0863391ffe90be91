/*
 * Survey question control that takes a date, a date and time, or a time only, depending on the
 * question's answer type. Initialize picks placeholder and button texts for that type, adds the
 * display, both picker buttons and the inherited Continue button to the content layout, and hides
 * any picker button the type does not use. Each picker callback writes into SelectedDate, whose
 * setter reformats the label, and then reveals Continue. Continue turns SelectedDate into an
 * AnswerData, or clears the answer when nothing was picked. PopulateAnswer loads a stored
 * DateAnswer through the same SelectedDate path.
 */
using System;

using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;

using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Core.Utility;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Android.Support.V7.Widget;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class DateControlView : SurveyQuestionView
    {
        /// <summary>
        /// Shows the placeholder chosen in Initialize until SelectedDate first gets a value, then
        /// the formatted value.
        /// </summary>
        private AppCompatTextView _dateDisplay;
        private AppCompatButton _dateButton;
        private AppCompatButton _timeButton;
        /// <summary>
        /// Backing value for SelectedDate; it stays null until a picker returns or a stored answer
        /// is loaded.
        /// </summary>
        private DateTime? _selectedDate;
        /// <summary>
        /// Setting the value always refreshes the label; setting it to null leaves the old label
        /// text.
        /// </summary>
        private DateTime? SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                _selectedDate = value;
                SetLabelText();
            }
        }

        /// <summary>
        /// Initialize uses Question, ContentLayout and ContinueButton, so it runs in the body,
        /// after the base constructor has run.
        /// </summary>
        public DateControlView(Context context, QuestionData questionData, AnswerData answerData) : base(context, questionData, answerData)
        {
            Initialize();
        }

        private void Initialize()
        {
            string labelText = string.Empty;
            string buttonText = string.Empty;
            // Any other answer type leaves both texts empty, and both picker buttons are hidden by
            // the visibility checks below.
            switch (Question.AnswerType)
            {
                case SurveyAnswerType.AnswerDate:
                    labelText = Localisation.Properties.Resources.NoDateSelected;
                    buttonText = Localisation.Properties.Resources.SelectDate;
                    break;

                case SurveyAnswerType.AnswerDateTime:
                    labelText = Localisation.Properties.Resources.NoDateTimeSelected;
                    buttonText = Localisation.Properties.Resources.SelectDateTime;
                    break;

                // Time-only questions get no date button text because that button is hidden for
                // them.
                case SurveyAnswerType.AnswerTime:
                    labelText = Localisation.Properties.Resources.NoTimeSelected;
                    break;
            }

            _dateDisplay = new AppCompatTextView(Context)
            {
                Text = labelText,
                LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent),
                Gravity = GravityFlags.Center
            };

            _dateButton = new AppCompatButton(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent),
                Text = buttonText
            };

            _timeButton = new AppCompatButton(Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent),
                Text = Localisation.Properties.Resources.SelectTime
            };

            _dateButton.Click += OnDateButtonClicked;
            _timeButton.Click += OnTimeButtonClicked;
            // Continue is the only place where a picked value becomes Answer; the pickers only
            // change SelectedDate.
            ContinueButton.Click += ContinueButton_Click;


            ContentLayout.AddView(_dateDisplay);
            ContentLayout.AddView(_dateButton);
            ContentLayout.AddView(_timeButton);
            // Continue's visibility is not set here; the picker callbacks and PopulateAnswer make
            // it visible and enabled once a value exists.
            ContentLayout.AddView(ContinueButton);

            // A DateTime question shows both buttons, so the date and the time are picked in two
            // separate steps.
            _dateButton.Visibility = Question.AnswerType.IsIn(new[]
            {
                SurveyAnswerType.AnswerDate,
                SurveyAnswerType.AnswerDateTime
            })
            ? ViewStates.Visible : ViewStates.Gone;

            _timeButton.Visibility = Question.AnswerType.IsIn(new[]
            {
                SurveyAnswerType.AnswerTime,
                SurveyAnswerType.AnswerDateTime
            })
            ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ContinueButton_Click(object sender, EventArgs e)
        {
            // Leaving without a chosen value clears the answer instead of keeping an old one. The
            // text answer is a fixed "-"; the value lives in DateAnswer.
            Answer = (SelectedDate != null) ? new AnswerData()
                                            {
                                                IsCompleted = true,
                                                Answer = "-",
                                                DateAnswer = SelectedDate.Value
                                            } : null;
        }

        private void SetLabelText()
        {
            // The label is formatted for the question's answer type; any other type leaves the
            // text as it is.
            if (SelectedDate != null)
            {
                switch (Question.AnswerType)
                {
                    case SurveyAnswerType.AnswerDate:
                        // Formats follow the current culture: "d" short date, "g" short date and
                        // time, "t" short time.
                        _dateDisplay.Text = SelectedDate.Value.Date.ToString("d");
                        break;

                    case SurveyAnswerType.AnswerDateTime:
                        _dateDisplay.Text = SelectedDate.Value.ToString("g");
                        break;

                    case SurveyAnswerType.AnswerTime:
                        _dateDisplay.Text = SelectedDate.Value.ToString("t");
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the same AnswerData as ContinueButton_Click but returns it without assigning
        /// Answer; it returns null while nothing has been picked.
        /// </summary>
        public override AnswerData GetPreSavedAnswer()
        {
            return (SelectedDate != null) ? new AnswerData()
                                            {
                                                IsCompleted = true,
                                                Answer = "-",
                                                DateAnswer = SelectedDate.Value
                                            } : null;
        }
      
        private void OnDateButtonClicked(object sender, EventArgs e)
        {
            // The date picker hands back the chosen day at midnight, so only its year, month and
            // day are used here.
            Action<DateTime> SetDateFromPicker = (time) =>
            {
                if (SelectedDate != null)
                {
                    // Picking a date keeps the time already chosen; with no earlier value the
                    // current time of day is used, e.g. picking 3 May at 14:07:30 gives 3 May
                    // 14:07:30.
                    SelectedDate = new DateTime(time.Year, time.Month, time.Day, SelectedDate.Value.Hour,
                        SelectedDate.Value.Minute, SelectedDate.Value.Second);
                }
                else
                {
                    SelectedDate = new DateTime(time.Year, time.Month, time.Day, DateTime.Now.Hour,
                           DateTime.Now.Minute, DateTime.Now.Second);
                }

                // Continue is revealed only once SelectedDate holds a value.
                ContinueButton.Visibility = ViewStates.Visible;
                ContinueButton.Enabled = true;
            };
            // The dialog opens on the current value, or on the present moment when nothing has
            // been picked yet.
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
            {
                SetDateFromPicker(time);
            }, SelectedDate ?? DateTime.Now);
            // Context must be an Activity here, or the cast throws.
            frag.Show(((Activity)Context).FragmentManager, DatePickerFragment.TAG);
        }

        private void OnTimeButtonClicked(object sender, EventArgs e)
        {
            Action<DateTime> SetTimeFromPicker = (time) =>
            {
                // The time picker returns a full DateTime that keeps the date passed in, so the
                // date chosen before stays.
                SelectedDate = time;

                ContinueButton.Visibility = ViewStates.Visible;
                ContinueButton.Enabled = true;
            };

            // With no earlier value the picker starts from DateTime.Now, so a time-only answer
            // also carries the day on which it was picked.
            TimePickerFragment frag = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                SetTimeFromPicker(time);
            }, SelectedDate ?? DateTime.Now);
            // Like the date button, this cast needs Context to be an Activity.
            frag.Show(((Activity)Context).FragmentManager, TimePickerFragment.TAG);
        }

        internal override void PopulateAnswer()
        {
            base.PopulateAnswer();
            // A stored answer fills the control and shows Continue; with AutoComplete it is taken
            // as the answer without further input.
            if (PreviousAnswer != null && PreviousAnswer.DateAnswer != null)
            {
                // Assigning through the property formats the label for this question's answer
                // type.
                SelectedDate = PreviousAnswer.DateAnswer;
                ContinueButton.Visibility = ViewStates.Visible;
                ContinueButton.Enabled = true;
                if (AutoComplete)
                    Answer = PreviousAnswer;
            }
        }
    }
}
