/*
 * Shows a numeric survey answer field, optionally followed by a confirmation field and label that
 * stay hidden until the user first edits the main field. Text changes re-run CanProceed to enable
 * the continue button, and with confirmation they also colour the label green or red. Clicking
 * continue rewrites the fields through DoubleField.CleanInput, checks CanProceed again and sets
 * Answer, where null stands for an empty optional answer. PopulateAnswer fills both fields from a
 * previous answer and, with AutoComplete, accepts it without a click.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using WelriVio.UI.Fields;
using WelriVio.UI.Services;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Controls
{
	/// <summary>
	/// Control for eliciting a numeric response from the user.
	/// </summary>
	public class NumericControlView : SurveyQuestionView
	{
		#region Private Fields

		private EditText _numberField;
		private EditText _confirmationNumberField;
		private AppCompatTextView _confirmLabel;

		#endregion

		#region Constructor

		public NumericControlView(Android.Content.Context context, Core.Surveys.QuestionData questionData, Core.Surveys.AnswerData answerData)
			: base(context, questionData, answerData)
		{
			Initialize();
		}

		private void Initialize()
		{
			_numberField = new EditText(this.Context)
			{
				LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
				InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal
			};

			ContentLayout.AddView(_numberField);
			_numberField.AfterTextChanged += NumberFieldChanged;

			// The confirmation widgets exist only when the question asks for confirmation, so
			// every later use of them is guarded by Question.ConfirmAnswer, a null check, or a
			// handler wired up only here.
			if (Question.ConfirmAnswer)
			{
				_confirmationNumberField = new EditText(this.Context)
				{
					LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
					InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal,
					Visibility = ViewStates.Gone
				};

				//Need a label, or the screen reader will literally say that this control is a text edit field...
				_confirmLabel = new AppCompatTextView(this.Context)
				{
					Text = Localisation.Properties.Resources.ConfirmYourAnswer,
					LabelFor = _confirmationNumberField.Id,
					Visibility = ViewStates.Gone,
				};

				_confirmationNumberField.AfterTextChanged += ConfirmationFieldChanged;
				ContentLayout.AddView(_confirmLabel);
				ContentLayout.AddView(_confirmationNumberField);
			}

			ContinueButton.Click += ContinueButton_Click;
			ContinueButton.Visibility = ViewStates.Visible;
			ContentLayout.AddView(ContinueButton);
		}

		#endregion

		#region Private Properties

		private bool CanProceed
		{
			get
			{
				// Optional and empty passes without parsing; otherwise the text must parse as a
				// double. Example: an optional question with an empty field gives true at once,
				// while "12x" fails TryParse and gives false.
				double answerValue = double.MinValue;
				bool canProceed = (Question.IsOptional && _numberField.Text.Length == 0) ||
					double.TryParse(_numberField.Text, out answerValue);

				if (Question.ConfirmAnswer && canProceed)
				{
					// An empty optional answer needs no confirmation, even if the confirmation
					// field holds text.
					if (Question.IsOptional && _numberField.Text.Length == 0)
					{
						return true;
					}
					double confirmAnswerValue;
					if (!double.TryParse(_confirmationNumberField.Text, out confirmAnswerValue))
					{
						return false;
					}

					// The parsed values must differ by less than float.Epsilon, so "12.50" and
					// "12.5" match while 12.5 and 12.51 do not.
					return (Math.Abs(answerValue - confirmAnswerValue) < float.Epsilon);
				}

				return canProceed;
			}
		}
		#endregion

		#region Event Handlers and Overrides

		private void ContinueButton_Click(object sender, EventArgs e)
		{
			// Each field is replaced with CleanInput's result before CanProceed reads it, so the
			// stored Answer is that result; assigning Text raises AfterTextChanged, which re-runs
			// the change handlers.
			_numberField.Text = DoubleField.CleanInput(_numberField.Text, null, null, null);
			if(Question.ConfirmAnswer)
			{
				_confirmationNumberField.Text = DoubleField.CleanInput(_confirmationNumberField.Text, null, null, null);
			}

			if (CanProceed)
			{
				// If validation fails, Answer is left unchanged.
				Answer = string.IsNullOrEmpty(_numberField.Text)
					? null
					: new AnswerData { Answer = _numberField.Text, IsCompleted = true };
			}
		}

		public override AnswerData GetPreSavedAnswer()
		{
			return string.IsNullOrEmpty(_numberField.Text)
				? null
				: new AnswerData { Answer = _numberField.Text, IsCompleted = true };
		}

		public override async Task<bool> ValidateConfirmationAnswer(bool prompt)
		{
			// Here the two texts are compared as strings, so "12.5" against "12.50" counts as a
			// mismatch; a mismatch shows an alert and returns false.
			if (Question.ConfirmAnswer && _confirmationNumberField.Text != _numberField.Text)
			{
				await WelriVio.Framework.Resolver.Resolve<IDialogService>()
					.Alert(Localisation.Properties.Resources.Confirm, Localisation.Properties.Resources.ConfirmYourAnswer, false);
				return false;
			}
			return true;
			
		}

		private void ConfirmationFieldChanged(object sender, AfterTextChangedEventArgs e)
		{
			ContinueButton.Enabled = CanProceed;

			// Green means the two fields currently satisfy CanProceed, red means they do not.
			Color labelColor = CanProceed ? Color.ForestGreen : Color.Red;
			_confirmLabel.SetTextColor(labelColor);
		}

		private void NumberFieldChanged(object sender, AfterTextChangedEventArgs e)
		{
			// Without confirmation, any non-empty text, or any text at all when optional, enables
			// the button; parsing is left to CanProceed at click time.
			if (!Question.ConfirmAnswer)
			{
				ContinueButton.Enabled = (_numberField.Text.Length > 0 || Question.IsOptional) ? true : false;
				return;
			}
			// With confirmation, editing the main field only reveals the confirmation pair the
			// first time; the button state then comes from ConfirmationFieldChanged and
			// PopulateAnswer.
			if (_confirmationNumberField.Visibility == ViewStates.Gone)
			{
				_confirmLabel.Visibility = ViewStates.Visible;
				_confirmationNumberField.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Populates the 'Answer' property with the 'PreviousAnswer' if present.
		/// </summary>
		internal override void PopulateAnswer()
		{
			base.PopulateAnswer();

			if (PreviousAnswer != null && !string.IsNullOrEmpty(PreviousAnswer.Answer))
			{
				_numberField.Text = PreviousAnswer.Answer;

				if (_confirmationNumberField != null)
				{
					// Copying into the confirmation field makes a restored answer pass the match
					// check straight away.
					_confirmationNumberField.Text = _numberField.Text;
				}

				if (AutoComplete)
				{
					// With AutoComplete the previous answer becomes the Answer without the user
					// clicking continue.
					Answer = PreviousAnswer;
				}
			}
			else if (PreviousAnswer != null && string.IsNullOrEmpty(PreviousAnswer.Answer) && Question.IsOptional && AutoComplete)
			{
				// An empty previous answer is accepted only for an optional question with
				// AutoComplete.
				Answer = PreviousAnswer;
			}

			// This runs on every path, so the button reflects restored text or, if none was
			// restored, the fields as they are.
			ContinueButton.Enabled = CanProceed;
		}
		#endregion
	}
}
