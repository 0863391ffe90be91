/*
 * Handles a yes/no survey question: it offers two fixed options, writes the chosen option's name
 * into the question item's answer, and shows a remark box when the question's remark type calls
 * for one on that choice. Load restores the selection from a stored answer or from the question's
 * default, while the _loading flag keeps restoring from counting as a user answer. A user
 * selection that needs no remark publishes NextQuestionChangeEvent. TryAcceptAnswer checks the
 * selection and remark before the answer is accepted.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using Prism.Events;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class YesNoUserControlViewModel : QuestionUserControlViewModel, IYesNoUserControlViewModel
    {
        #region Constructors
        public YesNoUserControlViewModel(IDataHandler dataHandler, IEventAggregator eventAggregator)
        {
            _dataHandler = dataHandler;
            _eventAggregator = eventAggregator;

            // The names "YES" and "NO" are the values stored in the answer; FindSelectableAnswer
            // upper-cases its input before matching, so these names must stay upper case.
            SelectableAnswers.Add(new OptionItem { Name = "YES", Selected = false, ItemNo = 1, DisplayName = Resources.Yes });
            SelectableAnswers.Add(new OptionItem { Name = "NO", Selected = false, ItemNo = 2, DisplayName = Resources.No });

            ItemSelectCommand = Command.FromMethod<object>(OnItemSelect);
        }
        #endregion Constructors

        #region Private Variables
        private readonly IDataHandler _dataHandler;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True only while Load runs; OnItemSelect checks it so that restoring an answer never
        /// publishes the next-question event.
        /// </summary>
        private bool _loading;
        private readonly ObservableCollection<OptionItem> _selectableAnswers = new ObservableCollection<OptionItem>();
        private string _text;
        private Visibility _remarkVisibility;
        private OptionItem _selectedAnswer;
        private string _remark;
        #endregion Private Variables

        #region IYesNoUserControlViewModel

        public string Text
        {
            get => _text;
            set
            {
                SetProperty(ref _text, value);
            }
        }

        public Visibility RemarkVisibility
        {
            get => _remarkVisibility;
            set
            {
                SetProperty(ref _remarkVisibility, value);
            }
        }

        public ObservableCollection<OptionItem> SelectableAnswers => _selectableAnswers;

        public OptionItem SelectedAnswer
        {
            get => _selectedAnswer;
            private set
            {
                SetProperty(ref _selectedAnswer, value);
            }
        }

        public string Remark
        {
            get => _remark;
            set
            {
                SetProperty(ref _remark, value);

                // The remark is mirrored into the answer only when one exists; otherwise it lives
                // only in this view model.
                if (QuestionItem.Answer != null)
                {
                    QuestionItem.Answer.Remark = _remark;
                }
            }
        }

        public Command ItemSelectCommand { get; private set; }

        private void OnItemSelect(object selectedItem)
        {
            // Any argument that is not an OptionItem becomes null, which collapses the remark box
            // and leaves the answer untouched.
            SelectedAnswer = selectedItem as OptionItem;

            OptionItem selectedAnswer = SelectedAnswer;
            if (selectedAnswer != null)
            {
                if (QuestionItem != null && QuestionItem.Answer == null)
                {
                    // This also clears Remark and Text, so the fresh answer starts with no remark.
                    PopulateBlankAnswer();
                }

                QuestionItem.Answer.Answer = selectedAnswer.Name;

                // For example, with RemarkType OnNo, choosing NO makes the box visible and blocks
                // the automatic advance below, so the user has to type a remark first.
                RemarkVisibility = CheckVisible(selectedAnswer);

                if (_loading)
                {
                    return;
                }

                if (RemarkVisibility == Visibility.Collapsed)
                {
                    NotifyQuestionAnswered();
                }
            }
            else
            {
                RemarkVisibility = Visibility.Collapsed;
            }
        }

        private async void NotifyQuestionAnswered()
        {
            // Awaiting the delay returns control to the caller, so the event is published after
            // OnItemSelect has finished.
            await Task.Delay(1);
            _eventAggregator.GetEvent<NextQuestionChangeEvent>().Publish(new EventArgs());
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "ShowPopup will cope fine with any Exception.")]
        public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
        {
            if (QuestionItem == null)
            {
                return false;
            }

            // Null when nothing is selected.
            var selection = SelectedAnswer?.Name;

            // An optional question may be accepted with no selection; IsRemarkRequired(null) is
            // then false, so the text and remark are cleared below.
            if (selection == null && !QuestionItem.Question.IsOptional)
            {
                await ShowDialog(Resources.YouMustMakeAtLeastOneSelection);

                return false;
            }

            // The prompt flag only silences the remark warning; the missing-selection dialog above
            // is always shown.
            if (IsRemarkRequired(selection))
            {
                if (string.IsNullOrEmpty(Text))
                {
                    if (prompt)
                    {
                        await ShowDialog(Resources.YouMustProvideARemark);
                    }

                    return false;
                }
                else
                {
                    // Going through the Remark setter also writes the text into the stored answer.
                    Remark = Text;
                }
            }
            else
            {
                // A remark typed for an earlier choice that needed one is discarded once the
                // current choice does not.
                Text = string.Empty;
                Remark = string.Empty;
            }

            return true;
        }

        private async Task<bool> ShowDialog(string warning)
        {
            MessageDialog popup = new MessageDialog(warning, string.Empty);
            await popup.ShowAsync();
            // The result is always true, whatever the user does with the dialog.
            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "no need to fail on error")]
        public override bool Load()
        {
            bool success = false;

            // Set before any property is touched and reset in finally, so an exception cannot
            // leave auto-advance switched off.
            _loading = true;

            try
            {
                if (QuestionItem != null)
                {
                    AnswerData answerData = QuestionItem.Answer;
                    if (answerData != null)
                    {
                        Remark = answerData.Remark;
                        Text = Remark;
                        SelectedAnswer = FindSelectableAnswer(answerData.Answer);
                    }
                    else if (!string.IsNullOrEmpty(QuestionItem.Question.DefaultAnswer))
                    {
                        // A default creates a real answer, so the default counts as answered. For
                        // example, DefaultAnswer "yes" is upper-cased to "YES" and selects the
                        // first option.
                        PopulateBlankAnswer();
                        SelectedAnswer = FindSelectableAnswer(QuestionItem.Question.DefaultAnswer);
                        if (SelectedAnswer != null)
                        {
                            // If the default matches neither option, the new answer is left with
                            // no value.
                            QuestionItem.Answer.Answer = SelectedAnswer.Name;
                        }
                    }
                    else
                    {
                        SelectedAnswer = null;
                    }

                    RemarkVisibility = CheckVisible(SelectedAnswer);
                    // Success is reported only when there is a question item to load.
                    success = true;
                }
            }
            finally
            {
                _loading = false;
            }

            return success;
        }

        private OptionItem FindSelectableAnswer(string answer)
        {
            if (string.IsNullOrEmpty(answer))
            {
                return null;
            }

            // For example, "no" becomes "NO" and matches the second option, while "N" matches
            // nothing and returns null.
            return SelectableAnswers.Where(x => x.Name == answer.ToUpperInvariant()).FirstOrDefault();
        }

        private Visibility CheckVisible(OptionItem selected)
        {
            string selectedAnswer = selected?.Name;

            if (IsRemarkRequired(selectedAnswer))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        private bool IsRemarkRequired(string selectedAnswer)
        {
            bool remarkRequired = false;

            // Any remark type other than these three cases leaves remarkRequired false, so the
            // remark box stays hidden.
            switch (QuestionItem.Question.RemarkType)
            {
                case SurveyRemarkReqType.OnYes:
                    remarkRequired = string.Equals(selectedAnswer, "YES", StringComparison.OrdinalIgnoreCase);
                    break;
                case SurveyRemarkReqType.OnNo:
                    remarkRequired = string.Equals(selectedAnswer, "NO", StringComparison.OrdinalIgnoreCase);
                    break;
                case SurveyRemarkReqType.Both:
                    remarkRequired = string.Equals(selectedAnswer, "YES", StringComparison.OrdinalIgnoreCase) || string.Equals(selectedAnswer, "NO", StringComparison.OrdinalIgnoreCase);
                    break;
            }

            return remarkRequired;
        }

        private void PopulateBlankAnswer()
        {
            // This replaces any existing answer; the Remark setter below then writes an empty
            // remark into the new one.
            QuestionItem.Answer = new AnswerData();
            Remark = string.Empty;
            Text = string.Empty;
        }

        public override bool Clear()
        {
            // Only the selection is reset; the stored answer and the remark visibility keep their
            // values.
            SelectedAnswer = null;

            return true;
        }

        #endregion IYesNoUserControlViewModel
    }
}
