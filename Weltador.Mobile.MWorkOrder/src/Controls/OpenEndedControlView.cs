/*
 * Shows a free-text survey answer field that is a plain EditText, or a MaskedEditText using
 * Question.AnswerMaskFormat when the question has a mask, in which case the format is also
 * appended to the question text. With confirmation, a second field of the same kind and a label
 * are added; plain ones start hidden and appear on the first edit, masked ones are visible from
 * the start. Text changes re-run CanProceed to enable the continue button and colour the label,
 * and clicking continue sets Answer from the main field. PopulateAnswer restores a previous answer
 * into both fields.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using WelriVio.UI.Services;
using Resources = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources;

namespace Weltador.Mobile.MWorkOrder.Controls
{
	/// <summary>
	/// Control for survey questions with no predefined options to select.
	/// </summary>
	public class OpenEndedControlView : SurveyQuestionView
	{
		#region Private Fields

		private EditText _answerField;
		private EditText _confirmationAnswerField;
		private AppCompatTextView _confirmLabel;

		#endregion

		#region Constructor

		public OpenEndedControlView(Android.Content.Context context, QuestionData questionData, AnswerData answerData)
			: base(context, questionData, answerData)
		{
			Initialize();
		}

		private void Initialize()
		{
			FrameLayout.LayoutParams fillWidth = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

			// The HasMask choice made here must stay in step with AnswerText,
			// AnswerConfirmationText and CanProceed, which cast the fields to MaskedEditText or
			// TextView by the same flag.
			_answerField = !Question.HasMask
				? new EditText(this.Context)
				{
					LayoutParameters = fillWidth
				}
				: GetMaskedEditField();

			QuestionTextView.Text = Question.Question;

			if (Question.HasMask)
			{
				// The localised AnswerFormat string is formatted with the mask and appended on a
				// new line indented by four spaces.
				QuestionTextView.Text += "\n    " + string.Format(Localisation.Properties.Resources.AnswerFormat, Question.AnswerMaskFormat);
			}

			ContentLayout.AddView(_answerField);
			_answerField.AfterTextChanged += AnswerFieldChanged;

			if (Question.ConfirmAnswer)
			{
				_confirmationAnswerField = !Question.HasMask
					? new EditText(this.Context)
					{
						LayoutParameters = fillWidth,
						Visibility = ViewStates.Gone
					}
					: GetMaskedEditField();

				//Need a label, or the screen reader will literally say that this control is a text edit field...
				_confirmLabel = new AppCompatTextView(this.Context)
				{
					Text = Localisation.Properties.Resources.ConfirmYourAnswer,
					LabelFor = _confirmationAnswerField.Id,
					Visibility = Question.HasMask ? ViewStates.Visible : ViewStates.Gone,
				};
				// The label starts red because an empty confirmation does not match yet; masked
				// questions show it at once since GetMaskedEditField never creates its field
				// hidden.
				_confirmLabel.SetTextColor(Color.Red);

				_confirmationAnswerField.AfterTextChanged += ConfirmationFieldChanged;
				ContentLayout.AddView(_confirmLabel);
				ContentLayout.AddView(_confirmationAnswerField);
			}

			ContinueButton.Click += ContinueButton_Click;
			ContinueButton.Visibility = ViewStates.Visible;
			ContentLayout.AddView(ContinueButton);
		}

		private MaskedEditText GetMaskedEditField()
		{
			// The visible-password variation and no-suggestions flag keep the keyboard from
			// proposing or correcting words, and the no-extract flag keeps editing out of the
			// full-screen landscape editor.
			return new MaskedEditText(this.Context)
			{
				InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword | InputTypes.TextFlagNoSuggestions,
				ImeOptions = ImeAction.ImeFlagNoExtractUi,
				Mask = Question.AnswerMaskFormat,
			};
		}

		#endregion

		#region Private Properties

		private string AnswerText
		{
			get
			{
				// Reads through MaskedEditText when the question has a mask and through TextView
				// otherwise.
				return Question.HasMask ? ((MaskedEditText)_answerField).Text : ((TextView)_answerField).Text;
			}
			set
			{
				if (Question.HasMask)
				{
					((MaskedEditText)_answerField).Text = value;
				}
				else
				{
					((TextView)_answerField).Text = value;
				}
			}
		}

		private string AnswerConfirmationText
		{
			get
			{
				// Read only when Question.ConfirmAnswer is set, because the confirmation field is
				// created only then.
				return Question.HasMask ? ((MaskedEditText)_confirmationAnswerField).Text : ((TextView)_confirmationAnswerField).Text;
			}
			set
			{
				if (Question.HasMask)
				{
					((MaskedEditText)_confirmationAnswerField).Text = value;
				}
				else
				{
					((TextView)_confirmationAnswerField).Text = value;
				}
			}
		}

		private bool CanProceed
		{
			get
			{
				// A masked answer passes if the mask reports it valid, or if the question is
				// optional and the field was never edited; plain text passes if non-empty or
				// optional. Example: a required plain question gives false when empty and true for
				// "x".
				bool canProceed = Question.HasMask
					? (((MaskedEditText)_answerField).IsValid || (Question.IsOptional && !((MaskedEditText)_answerField).IsEdited))
					: (AnswerText.Length > 0 || Question.IsOptional);

				if (Question.ConfirmAnswer && canProceed)
				{
					// Confirmation needs an exact, case-sensitive string match, so "ab" and "AB"
					// do not match.
					canProceed = (AnswerText == AnswerConfirmationText);
				}

				return canProceed;
			}
		}
		#endregion

		#region Event Handlers and Overrides

		private void ContinueButton_Click(object sender, EventArgs e)
		{
			if (CanProceed)
			{
				// The main field's text is stored, and empty text becomes a null Answer.
				Answer = string.IsNullOrEmpty(_answerField.Text)
					? null
					: new AnswerData { Answer = _answerField.Text, IsCompleted = true };
			}
		}

		private void ConfirmationFieldChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
		{
			ContinueButton.Enabled = CanProceed;

			// Green means both fields currently satisfy CanProceed, red means they do not.
			Color labelColor = CanProceed ? Color.ForestGreen : Color.Red;
			_confirmLabel.SetTextColor(labelColor);
		}

		private void AnswerFieldChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
		{
			if (Question.ConfirmAnswer)
			{
				// The hidden confirmation pair is revealed on the first edit of the main field.
				if (_confirmationAnswerField.Visibility == ViewStates.Gone)
				{
					_confirmLabel.Visibility = ViewStates.Visible;
					_confirmationAnswerField.Visibility = ViewStates.Visible;
				}
			}
			// This runs with or without confirmation, so changing the main field after a match
			// disables continue until the confirmation is updated.
			ContinueButton.Enabled = CanProceed;
		}

		public override AnswerData GetPreSavedAnswer()
		{
			return string.IsNullOrEmpty(_answerField.Text)
				? null
				: new AnswerData { Answer = _answerField.Text, IsCompleted = true };
		}

		public override async Task<bool> ValidateConfirmationAnswer(bool prompt)
		{
			// A mismatch between the two texts shows an alert and returns false; a question
			// without confirmation always passes.
			if (Question.ConfirmAnswer && _answerField.Text != _confirmationAnswerField.Text)
			{
				await WelriVio.Framework.Resolver.Resolve<IDialogService>()
					.Alert(Localisation.Properties.Resources.Confirm, Localisation.Properties.Resources.ConfirmYourAnswer, false);
				return false;
			}
			return true;

		}

		/// <summary>
		/// Populates the 'Answer' property with the 'PreviousAnswer' if present.
		/// </summary>
		internal override void PopulateAnswer()
		{
			base.PopulateAnswer();

			// The null-conditional covers a missing PreviousAnswer; with no previous text nothing
			// is restored and the button state is left as it is.
			if (!string.IsNullOrEmpty(PreviousAnswer?.Answer))
			{
				_answerField.Text = PreviousAnswer.Answer;

				if (_confirmationAnswerField != null)
				{
					// Copying the restored text makes the confirmation match immediately.
					_confirmationAnswerField.Text = _answerField.Text;
				}

				if (AutoComplete)
				{
					// With AutoComplete the previous answer becomes the Answer without a click.
					Answer = PreviousAnswer;
				}

				ContinueButton.Enabled = CanProceed;
			}
		}

		#endregion
	}
}
