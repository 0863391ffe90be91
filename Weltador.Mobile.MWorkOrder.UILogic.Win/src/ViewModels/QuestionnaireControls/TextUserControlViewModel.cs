/*
 * Edits a numeric text answer, with an optional second entry to confirm it, using the confirm
 * state inherited from ConfirmAnswerUserControlViewModel. Load links _answer to the question
 * item's AnswerData, creating it and applying the default answer when needed, and then pushes the
 * value into Text. The Text setter keeps the numeric error flag and the confirm box in step with
 * what was typed. TryAcceptAnswer validates the text, walks through the confirmation steps, and
 * writes the value into _answer, so Load must run before it.
 */
namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    using System;
    using System.Threading.Tasks;
    using Weltador.Mobile.MWorkOrder.Core.Surveys;
    using Weltador.Mobile.MWorkOrder.Core.Utility;
    using Weltador.Mobile.MWorkOrder.Localisation.Properties;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using Windows.UI.Popups;

    /// <summary>
    /// The Text control view model.
    /// </summary>
    public class TextUserControlViewModel : ConfirmAnswerUserControlViewModel, ITextUserControlViewModel
    {
        #region Fields
        /// <summary>
        /// After Load this is the same object as QuestionItem.Answer, and TryAcceptAnswer writes
        /// into it directly.
        /// </summary>
        private AnswerData _answer;
        private string _text;
        private bool _isNumericInputErrorVisible;
        #endregion

        #region Properties
        public string Text
        {
            get
            {
                return this._text;
            }

            // The checks below run on every assignment, even when the value is unchanged. For
            // example, "12a" shows the error, while "" or null hides it.
            set
            {
                if (this._text != value)
                {
                    this._text = value;
                    this.OnPropertyChanged(() => this.Text);
                }

                // if input is not numaric, then show error
                if (!string.IsNullOrEmpty(this._text) && !this._text.IsNumeric())
                {
                    this.IsNumericInputErrorVisible = true;
                }
                else
                {
                    this.IsNumericInputErrorVisible = false;
                }

                // in the case of confirm input, if second question is already typed down and user is already back to confirm input, then restore the state
                if (this.ConfirmInputValue && !string.IsNullOrEmpty(this._text))
                {
                    // With confirmation on, a numeric value reopens the confirm box and marks it
                    // as not yet reconfirmed, so changing the number requires confirming it again.
                    if (this._text.IsNumeric())
                    {
                        this.IsConfirmVisible = true;
                        this.IsTextReconfirmed = false;
                        this.IsNumericInputErrorVisible = false;
                    }
                }
            }
        }

        public bool IsNumericInputErrorVisible
        {
            get
            {
                return this._isNumericInputErrorVisible;
            }

            set
            {
                if (this._isNumericInputErrorVisible != value)
                {
                    this._isNumericInputErrorVisible = value;
                    this.OnPropertyChanged(() => this.IsNumericInputErrorVisible);
                }
            }
        }
        #endregion
        #region Methods

        public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
        {
            // A skipped question, or an empty optional one, clears both the text and the stored
            // answer and is accepted without any validation.
            if (skipped || (string.IsNullOrEmpty(this.Text) && this.QuestionItem.Question.IsOptional))
            {
                this.Text = string.Empty;
                this._answer.Answer = null;
                return true;
            }

            bool inputIsNumeric = (this.Text != null
                            && this.Text.IsNumeric());
            bool importOptional = this.QuestionItem.Question.IsOptional;

            // Past the empty-optional case, any non-numeric Text is rejected, whether or not the
            // question is optional.
            if (!(inputIsNumeric || importOptional) || !this.Text.IsNumeric())
            {
                if (prompt)
                {
                    await this.ShowDialog(Resources.YouMustEnterAValidNumber);
                }

                return false;
            }

            if (inputIsNumeric && this.ConfirmInputValue)
            {
                if (this.IsConfirmVisible && !this.IsTextReconfirmed)
                {
                    var text = this.ConfirmText?.Trim();

                    if (string.IsNullOrEmpty(text))
                    {
                        // allow first click next button when confirm box is empty
                        this.NextPressCounter++;
                        // Load resets the counter to 0. The first press with an empty confirm box
                        // goes from 0 to 1 and fails silently, and every later press (2, 3, and so
                        // on) fails with the ConfirmYourAnswer prompt.
                        if (this.NextPressCounter < 2)
                        {
                            return false;
                        }

                        if (prompt)
                        {
                            await this.ShowDialog(Resources.ConfirmYourAnswer);
                        }

                        return false;
                    }

                    // The comparison is exact and case-sensitive, with both Text and the confirm
                    // text trimmed.
                    if (!this.Text.Trim().Equals(text))
                    {
                        if (prompt)
                        {
                            await this.ShowDialog(Resources.TheseAnswersDontMatchTryAgain);
                        }

                        return false;
                    }
                }

                // Once this is set, later accepts skip the comparison until the Text setter
                // reopens the confirm box.
                this.IsTextReconfirmed = true;
            }

            // Prevents ignoring discrete answers with 0 defaults
            if (!string.IsNullOrEmpty(this.Text))
            {
                this._answer.Answer = this.Text;
            }
            else
            {
                // Replaces the item's answer with a fresh object, and _answer keeps pointing at
                // the previous one.
                this.QuestionItem.Answer = new AnswerData(); // Prevent empty text being saved
            }

            // A null stored answer is accepted only for optional questions. Otherwise the stored
            // text must be numeric.
            return this._answer.Answer == null ? this.QuestionItem.Question.IsOptional : this._answer.Answer.IsNumeric();
        }

        public override bool Load()
        {
            bool returnValue = false;
            this.IsConfirmVisible = false;
            this.NextPressCounter = 0;
            try
            {
                if (this.QuestionItem.Answer == null)
                {
                    this.QuestionItem.Answer = new AnswerData();
                }

                this._answer = this.QuestionItem.Answer;
                // The question's default is applied only when no answer text is stored, so an
                // answer the user already saved is kept.
                if (string.IsNullOrEmpty(this._answer.Answer) && this.QuestionItem.Question.DefaultAnswer != null)
                {
                    this._answer.Answer = this.QuestionItem.Question.DefaultAnswer;
                }

                // The setter runs here too and may open the confirm box, which is why it is hidden
                // again on the next line.
                this.Text = this._answer.Answer;
                this.IsConfirmVisible = false; // Reset Confirm number to prevent odd behaviours where backing out of questions
                returnValue = true;
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        public override bool Clear()
        {
            // Setting null runs the setter, which also hides the numeric error.
            this.Text = null;
            return true;
        }
        #endregion
    }
}
