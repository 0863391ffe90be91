/*
 * Picks the XAML template for a questionnaire item from the answer type of the question it
 * carries. The eight templates are public settable properties, and SelectTemplateCore maps each
 * listed SurveyAnswerType to one of them.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;


namespace Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors
{
    public class QuestionTypeDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MultiDataTemplate { get; set; }
        public DataTemplate YesNoDataTemplate { get; set; }
        public DataTemplate LongDataTemplate { get; set; }
        public DataTemplate TextDataTemplate { get; set; }
        public DataTemplate ButtonDataTemplate { get; set; }
        public DataTemplate PictureDataTemplate { get; set; }
        public DataTemplate SignatureDataTemplate { get; set; }
        public DataTemplate DateTimeDataTemplate { get; set; }
        
        /// <summary>
        /// A non-null item must be an IQuestionBase with a non-null QuestionItem, or the cast or
        /// member access throws. A null item gets MultiDataTemplate, but an item whose Question is
        /// null, or whose answer type has no case, gets null.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item != null)
            {
                if (((IQuestionBase)item).QuestionItem.Question != null)
                {
                    switch (((IQuestionBase)item).QuestionItem.Question.AnswerType)
                    {
                        case SurveyAnswerType.MultiChoice:
                            return MultiDataTemplate;
                        case SurveyAnswerType.YesNo:
                            return YesNoDataTemplate;
                        case SurveyAnswerType.OpenEnded:
                            return LongDataTemplate;
                        case SurveyAnswerType.Numerical:
                            return TextDataTemplate;
                        case SurveyAnswerType.Statement:
                            return ButtonDataTemplate;
                        case SurveyAnswerType.Picture:
                            return PictureDataTemplate;
                        case SurveyAnswerType.Signature:
                            return SignatureDataTemplate;
                        // Date, Time and DateTime all fall through to one template, so
                        // DateTimeDataTemplate has to present all three kinds of answer.
                        case SurveyAnswerType.Date:
                        case SurveyAnswerType.Time:
                        case SurveyAnswerType.DateTime:
                            return DateTimeDataTemplate;
                        default:
                            return null;
                    }
                }

                return null;
            }

            return MultiDataTemplate;

        }
    }
}
