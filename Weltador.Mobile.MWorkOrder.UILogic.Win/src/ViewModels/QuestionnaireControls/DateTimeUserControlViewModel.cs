/*
 * Edits a date, time or date-and-time survey answer. Load picks a field control that matches the
 * question's AnswerType and binds it to the nullable DateTime property. TryAcceptAnswer validates
 * that value and writes it into QuestionItem.Answer, and Clear drops the value and unbinds the
 * control. Load and Clear each detach the previous field's binding before replacing or discarding
 * it.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Fields;
using Prism.Mvvm;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls {
    public class DateTimeUserControlViewModel : QuestionUserControlViewModel, IDateTimeUserControlViewModel {
        DateTime? _dateTime;
        Field _field;

        public DateTime? DateTime {
            get => _dateTime;
            set => SetProperty(ref _dateTime, value);
        }

        public Field Field {
            get => _field;
            set {
                // Compares by reference, so assigning a new field instance raises the change
                // notification even if it equals the old one.
                if(!ReferenceEquals(_field, value)) {
                    _field = value;
                    OnPropertyChanged(() => Field);
                }
            }
        }

        public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true) {
            // A skipped question, or an optional one left empty, is accepted with no stored
            // answer; the value is cleared too so the bound control shows blank.
            if(skipped || (DateTime is null && QuestionItem.Question.IsOptional)) {
                DateTime = null;
                QuestionItem.Answer = null;
                return true;
            }
            else if(!QuestionItem.Question.IsOptional && DateTime is null) {
                // Required and empty: prompt false validates silently; the warning follows the
                // answer type, and anything other than Time or Date gets the combined date-time
                // message.
                if(prompt) {
                    switch(QuestionItem.Question.AnswerType) {
                    case SurveyAnswerType.Time:
                        await ShowDialog(Localisation.Properties.Resources.YouMustEnterAValidTime);
                        break;
                    case SurveyAnswerType.Date:
                        await ShowDialog(Localisation.Properties.Resources.YouMustEnterAValidDate);
                        break;
                    default:
                        await ShowDialog(Localisation.Properties.Resources.YouMustEnterAValidDateTime);
                        break;
                    }
                }
                return false;
            }
            else {
                // The chosen value lives in DateAnswer, while the text answer is set to a fixed
                // dash rather than a formatted date.
                QuestionItem.Answer = new AnswerData {
                    DateAnswer = DateTime,
                    Answer = "-"
                };
            }
            return true;
        }

        public override bool Load() {
            var res = false;
            try {
                // An answer object is created on first load so DateAnswer can be read without a
                // null check; a fresh one yields a null DateTime.
                if(this.QuestionItem.Answer == null) {
                    this.QuestionItem.Answer = new AnswerData();
                }
                this.DateTime = this.QuestionItem.Answer.DateAnswer;
                // The old field is unbound before it is replaced so it is detached from this view
                // model.
                if(this.Field != null) {
                    this.Field.SetBinding(null, null);
                    this.Field = null;
                }

                Field field;
                switch(this.QuestionItem.Question.AnswerType) {
                case SurveyAnswerType.Date:
                    field = new DateField();
                    break;
                case SurveyAnswerType.Time:
                    field = new TimeField();
                    break;
                default:
                    field = new DateTimeField();
                    break;
                }
                // Binds the new control to DateTime by property name; the answer itself is only
                // written when TryAcceptAnswer succeeds.
                field.SetBinding(this, nameof(this.DateTime));
                this.Field = field;

                res = true;
            }
            catch(Exception) {
                throw;
            }

            return res;
        }

        async Task<bool> ShowDialog(string warning) {
            var res = true;
            await new MessageDialog(warning, string.Empty).ShowAsync();
            return res;
        }

        /// <summary>
        /// Unlike TryAcceptAnswer, leaves QuestionItem.Answer untouched and only resets the value
        /// and detaches the control.
        /// </summary>
        public override bool Clear() {
            DateTime = null;
            if(this.Field != null) {
                this.Field.SetBinding(null, null);
                this.Field = null;
            }
            return true;
        }
    }
}
