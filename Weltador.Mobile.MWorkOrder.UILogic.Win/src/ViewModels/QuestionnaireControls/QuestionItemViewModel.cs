/*
 * Wraps one questionnaire question with its answer and the related option, picture and file data
 * for binding. Besides raising change notifications from its setters, it turns the stored answer
 * into display text in AnswerString. It chooses a format by answer type and falls back to the
 * localized skipped text whenever no usable answer is present. Remark reads through to the answer.
 */
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using System;
using System.Collections.Generic;
using WelriVio.UI.Observables;
using System.Linq;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class QuestionItemViewModel : ViewModelBase
    {
        private QuestionData _question;
        private AnswerData _answer;
        private List<OptionItem> _optionNames;
        private List<Data.MobileWorkOrderPictureRow> _pictures;
        private Dictionary<string, byte[]> _files;

        public QuestionData Question
        {
            get
            {
                return _question;
            }
            set
            {
                _question = value;
                OnPropertyChanged(() => Question);
            }
        }

        public AnswerData Answer
        {
            get
            {
                return _answer;
            }
            set
            {
                // Unlike the other setters, this one raises a notification only when the new value
                // differs.
                if (_answer != value)
                {
                    _answer = value;
                    OnPropertyChanged(() => Answer);
                }
            }
        }

        public List<OptionItem> OptionNames
        {
            get
            {
                return _optionNames;
            }
            set
            {
                _optionNames = value;
                OnPropertyChanged(() => OptionNames);
            }
        }

        public List<Data.MobileWorkOrderPictureRow> Pictures
        {
            get
            {
                return _pictures;
            }
            set
            {
                _pictures = value;
                OnPropertyChanged(() => Pictures);
            }
        }

        public Dictionary<string, byte[]> Files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
                OnPropertyChanged(() => Files);
            }
        }

        /// <summary>
        /// Rules are checked in order: no question or a Statement gives an empty string, and no
        /// answer gives Skipped. After that, multi-choice, yes/no, date and plain text are tried in
        /// turn.
        /// </summary>
        public string AnswerString
        {
            get
            {
                // buttons are ignored
                if ((_question == null) || (_question.AnswerType == SurveyAnswerType.Statement))
                    return String.Empty;

                // answer can still be blank - this is the 'skipped' condition
                if (_answer == null)
                    return Localisation.Properties.Resources.Skipped;

                if (_question.AnswerType == SurveyAnswerType.MultiChoice)
                {
                    List<String> selected = null;
                    if (Answer.MultiChoiceSelections != null)
                    {
                        // Each selected item number is looked up in the question's Choices and
                        // unknown numbers are dropped. For example, selections 2 and 5 with
                        // choices 2 "Red" and 5 "Blue" give "Red, Blue", and if none match the
                        // result is Skipped.
                        selected = Answer.MultiChoiceSelections
                            .Select(x => _question.Choices.FirstOrDefault(y => y.ItemNo == x))
                            .Where(x => x != null)
                            .Select(x => x.ItemDescription)
                            .ToList();
                    }

                    if (selected == null || selected.Count <= 0)
                        return Localisation.Properties.Resources.Skipped;

                    return String.Join(", ", selected);
                }
                else if (_question.AnswerType == SurveyAnswerType.YesNo)
                {
                    // Matching is exact and case-sensitive; any other yes/no text falls through to
                    // the date and plain-text checks below.
                    if (_answer.Answer == "YES")
                        return Localisation.Properties.Resources.Yes;
                    else if (_answer.Answer == "NO")
                        return Localisation.Properties.Resources.No;
                }

                // handle date and date-times as their own answer type
                if (_answer.DateAnswer != null)
                {
                    // Time uses the short time pattern and Date the short date pattern. Every
                    // other type with a DateAnswer, not only DateTime, gets the general short date
                    // and time pattern, all in the current culture.
                    if (_question.AnswerType == SurveyAnswerType.Time)
                    {
                        return _answer.DateAnswer.Value.ToString("t", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else if (_question.AnswerType == SurveyAnswerType.Date)
                    {
                        return _answer.DateAnswer.Value.ToString("d", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        return _answer.DateAnswer.Value.ToString("g", System.Globalization.CultureInfo.CurrentCulture);
                    }
                }

                // Answer text is returned as stored for every case not handled above, such as
                // numeric or open-ended answers.
                if (!String.IsNullOrEmpty(_answer.Answer))
                    return _answer.Answer;

                // default answer is blank, which means skipped
                return Localisation.Properties.Resources.Skipped;
            }
        }

        public string Remark
        {
            get
            {
                // Without an answer the remark is an empty string, not null.
                if (_answer != null)
                    return _answer.Remark;

                return String.Empty;
            }
        }
	}
}
