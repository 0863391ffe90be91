/*
 * Edits a free-text survey answer that may be constrained by an input mask and may have to be
 * typed a second time. Load resets state and copies the question's mask and any stored or default
 * answer into Text. Setting MaskFormat switches which control is visible and, when confirmation is
 * on, which confirm box shows. TryAcceptAnswer first checks Text against the mask or the required
 * rule and writes QuestionItem.Answer. It then runs the re-entry check using ConfirmText,
 * NextPressCounter and IsTextReconfirmed from the base class, while Clear removes the stored
 * answer and the text.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls {
    public class LongTextUserControlViewModel : ConfirmAnswerUserControlViewModel, ILongTextUserControlViewModel {
        /// <summary>
        /// Raised at the end of each Load, after Text and the mask properties hold the loaded
        /// values.
        /// </summary>
        public EventHandler OnLoad;
        string _text;
        string _maskFormat;
        string _displayMask;
        string _maskFormatLabel;
        string _maskDescription;

        bool _isMaskConfirmVisible;

        public string Text {
            get => _text;
            set {
                if(_text != value) {
                    _text = value;
                    OnPropertyChanged(() => Text);
                }
            }
        }

        public string MaskFormat {
            get => _maskFormat;
            set {
                this.SetProperty(ref _maskFormat, value);
                this.UpdateControlVisibility();
            }
        }

        public string DisplayMask {
            get => _displayMask;
            set => this.SetProperty(ref _displayMask, value);
        }

        public string MaskFormatLabel {
            get => _maskFormatLabel;
            set => this.SetProperty(ref _maskFormatLabel, value);
        }

        public string MaskDescription {
            get => _maskDescription;
            set => this.SetProperty(ref _maskDescription, value);
        }

        public bool IsMaskConfirmVisible {
            get => _isMaskConfirmVisible;
            set {
                if(_isMaskConfirmVisible != value) {
                    _isMaskConfirmVisible = value;
                    OnPropertyChanged(() => IsMaskConfirmVisible);
                    // Showing the masked confirm box empties any earlier re-entry so it starts
                    // blank.
                    if(_isMaskConfirmVisible) {
                        this.ConfirmText = null;
                    }
                }
            }
        }

        bool IsMasked => !string.IsNullOrEmpty(this.MaskFormat);

        /// <summary>
        /// Example: a non-empty MaskFormat gives StandardControlVisible false, MaskControlVisible
        /// true and a label built from the AnswerFormat resource; a null or empty one reverses both
        /// and blanks the label. The two flags are auto-properties, so their change events are
        /// raised by hand at the end.
        /// </summary>
        void UpdateControlVisibility() {
            this.StandardControlVisible = string.IsNullOrEmpty(this.MaskFormat);
            this.MaskControlVisible = !this.StandardControlVisible;

            this.MaskFormatLabel = this.MaskControlVisible ?
                string.Format(Resources.AnswerFormat, this.MaskFormat) :
                string.Empty;

            // With confirmation on, the confirm box matching the visible control is shown and any
            // earlier reconfirmation is reset, so changing the mask requires confirming again.
            if(this.ConfirmInputValue) {
                this.IsMaskConfirmVisible = !this.StandardControlVisible;
                this.IsConfirmVisible = this.StandardControlVisible;
                this.IsTextReconfirmed = false;
            }

            this.OnPropertyChanged(() => this.StandardControlVisible);
            this.OnPropertyChanged(() => this.MaskControlVisible);
        }

        public bool MaskControlVisible { get; set; }

        public bool StandardControlVisible { get; set; }

        public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true) {
            if(this.IsMasked) {
                var helper = new MaskedEditTextHelper(this.MaskFormat, this.Text);
                // Text equal to the helper's DisplayMask means nothing has been typed into the
                // mask yet.
                var inputModified = this.Text != helper.DisplayMask;

                // An incomplete mask never stores an answer, even on an optional question.
                this.QuestionItem.Answer = helper.IsComplete ?
                    new AnswerData { Answer = this.Text } :
                    null;

                // Fails when the mask is incomplete on a required question, or on an optional one
                // the user has started filling; an optional mask left untouched passes with a null
                // answer.
                if(this.QuestionItem.Question.IsOptional && inputModified && !helper.IsComplete ||
                   !this.QuestionItem.Question.IsOptional && !helper.IsComplete) {
                    if(prompt) {
                        await this.ShowDialog(Resources.TheMaskHasNotBeenFilledIn);
                    }
                    return false;
                }
            }
            else {
                this.QuestionItem.Answer = string.IsNullOrEmpty(this.Text) ?
                    null :
                    new AnswerData { Answer = this.Text };

                // Plain text: empty or null stores no answer and fails only for required
                // questions.
                if(!this.QuestionItem.Question.IsOptional && string.IsNullOrEmpty(this.Text)) {
                    if(prompt) {
                        await this.ShowDialog(Resources.YouMustEnterAnAnswerInTheSpaceProvided);
                    }
                    return false;
                }
            }

            // Nothing to confirm when confirmation is off or no answer was stored, e.g. an
            // optional question left blank.
            if(!this.ConfirmInputValue || this.QuestionItem.Answer == null) {
                return true;
            }

            if((this.IsMaskConfirmVisible || this.IsConfirmVisible) && !this.IsTextReconfirmed) {
                var answerData = this.QuestionItem.Answer;
                var reconfirmText = this.ConfirmText?.Trim();

                // The first Next press with an empty re-entry fails silently and is counted. From
                // the second press on, an empty re-entry goes on to the comparison below, does not
                // match the stored non-empty answer, and the mismatch message shows.
                if(string.IsNullOrEmpty(reconfirmText) && this.NextPressCounter < 1) {
                    this.NextPressCounter++;
                    return false;
                }

                // The stored answer and the re-entry are both compared trimmed, so surrounding
                // spaces in either do not cause a mismatch.
                if(answerData is not null && !answerData.Answer.Trim().Equals(reconfirmText)) {
                    if(prompt) {
                        await this.ShowDialog(Resources.TheseAnswersDontMatchTryAgain);
                    }
                    return false;
                }
                else if(this.Text.Trim().Equals(reconfirmText)) {
                    reconfirmText = null;
                }
                else {
                    if(prompt) {
                        await this.ShowDialog(Resources.ConfirmYourAnswer);
                    }
                    return false;
                }
            }
            // While this stays true, later calls skip the re-entry check; UpdateControlVisibility
            // resets it when confirmation is on.
            this.IsTextReconfirmed = true;
            return true;
        }

        public override bool Load() {
            // MaskFormat is set to null first, which reruns UpdateControlVisibility for the
            // unmasked state, so a question without a mask does not keep the previous question's
            // mask.
            this.NextPressCounter = 0;
            this.MaskFormat = null;
            this.Text = string.Empty;
            this.MaskDescription = string.Empty;
            if(!string.IsNullOrEmpty(this.QuestionItem.Question.AnswerMaskFormat)) {
                this.MaskFormat = this.QuestionItem.Question.AnswerMaskFormat;
                this.MaskDescription = this.QuestionItem.Question.AnswerMaskDescription;
            }
            // An answer object is created unless the default is exactly the empty string; with an
            // empty default and no answer, Text stays empty.
            if(this.QuestionItem.Answer == null && this.QuestionItem.Question.DefaultAnswer != string.Empty) {
                this.QuestionItem.Answer = new AnswerData();
            }

            var answerData = this.QuestionItem.Answer;
            if(answerData != null) {
                // A stored answer with no text is filled from the question's default, so the
                // default becomes part of the saved answer object.
                if(answerData.Answer == null && this.QuestionItem.Question.DefaultAnswer != null) {
                    answerData.Answer = this.QuestionItem.Question.DefaultAnswer;
                }
                this.Text = answerData.Answer;
            }

            this.OnLoad?.Invoke(this, EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Mask and confirmation state are left as they are until the next Load.
        /// </summary>
        public override bool Clear() {
            if(this.QuestionItem != null) {
                this.QuestionItem.Answer = null;
            }
            this.Text = null;
            return true;
        }
    }
}
