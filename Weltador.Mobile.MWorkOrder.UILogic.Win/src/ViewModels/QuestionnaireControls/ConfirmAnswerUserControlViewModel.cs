/*
 * Backs a question control whose answer may have to be typed twice. Setting Text on a question
 * flagged for confirmation shows the confirmation entry and marks the answer as not yet
 * reconfirmed; showing that entry clears any earlier ConfirmText. ShowDialog gives derived view
 * models an awaitable message box.
 */
using System;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using System.Threading.Tasks;
using Windows.UI.Popups;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public abstract class ConfirmAnswerUserControlViewModel : QuestionUserControlViewModel, ITextUserControlViewModel
    {
        private string _text;
        private string _confirmText;
        private bool _isConfirmVisible;

        public string Text
        {
            get { return _text; }
            set
            {
                SetProperty(ref _text, value);
                // This only applies when the question asks for a confirmed answer; clearing Text
                // to null or empty leaves the confirmation state as it was.
                if (ConfirmInputValue && !string.IsNullOrEmpty(_text))
                {
                    IsConfirmVisible = true;
                    IsTextReconfirmed = false;
                }
            }
        }

        public bool IsTextReconfirmed { get; set; }

        public bool ConfirmInputValue
        {
            get { return QuestionItem.Question.ConfirmAnswer; }
        }

        public string ConfirmText
        {
            get { return _confirmText; }
            set { SetProperty(ref _confirmText, value); }
        }

        public bool IsConfirmVisible
        {
            get { return _isConfirmVisible; }
            set
            {
                // ConfirmText is cleared only when the flag actually changes to true, so further
                // typing while the entry is already shown keeps the confirmation typed so far.
                if (SetProperty(ref _isConfirmVisible, value))
                {
                    if (_isConfirmVisible)
                    {
                        ConfirmText = null;
                    }
                }
            }
        }

        protected int NextPressCounter { get; set; }

        /// <summary>
        /// Shows the failure dialog.
        /// </summary>
        /// <param name="warning">
        /// Defines the warning message.
        /// </param>
        protected async Task<bool> ShowDialog(string warning)
        {
            bool result = false;
            MessageDialog dialog = new MessageDialog(warning, string.Empty);
            // The ShowAsync result is not inspected; the method yields true once the dialog is
            // dismissed.
            var res = await dialog.ShowAsync();
            {
                result = true;
            }
            return result;

        }
    }   
}
