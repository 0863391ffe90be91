/*
 * Hosts whichever answer control fits the current question. One view model per answer type is
 * injected once and kept for the life of this object. LoadQuestion picks one from the question's
 * AnswerType, hands it the question item, calls its Load and exposes it through QuestionViewModel,
 * so the same child instance is reused for every question of that type. TryAcceptAnswer and Clear
 * then forward to whichever child is current. The visibility properties let the view hide the
 * header for statements and hide the question area while a question is being swapped or cleared.
 */
using System;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
using WelriVio.UI.Observables;
using Windows.UI.Xaml;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class CurrentQuestionUserControlViewModel : ViewModelBase, ICurrentQuestionUserControlViewModel
    {
        IMultipleChoiceUserControlViewModel _multipleChoiceViewModel;
        IYesNoUserControlViewModel _yesNoViewModel;
        ILongTextUserControlViewModel _longTextViewModel;
        ITextUserControlViewModel _textViewModel;
        IDateTimeUserControlViewModel _dateTimeViewModel;
        IButtonUserControlViewModel _buttonViewModel;
        IPictureUserControlViewModel _picViewModel;
        ISignatureUserControlViewModel _sigViewModel;

        /// <summary>
        /// Holds the AnswerType name as text; it is set in LoadQuestion and reset to null when no
        /// question is loaded.
        /// </summary>
        private string _vmQuestionType;
        private QuestionItemViewModel _questionItem;
        private Visibility _controlVisible;
        private Visibility _headerVisibility;
        private Visibility _questionVisibility;
        private IQuestionBase _currentViewModel;

        public string VMQuestionType
        {
            get
            {
                return _vmQuestionType;
            }
            set
            {
                SetProperty(ref _vmQuestionType, value);
            }
        }

        public QuestionItemViewModel QuestionItem
        {
            get
            {
                return _questionItem;
            }
            private set
            {
                SetProperty(ref _questionItem, value);
            }
        }

        public Visibility ControlVisible
        {
            get
            {
                return _controlVisible;
            }
            set
            {
                SetProperty(ref _controlVisible, value);
            }
        }

        public Visibility HeaderVisibility
        {
            get
            {
                return _headerVisibility;
            }
            set
            {
                SetProperty(ref _headerVisibility, value);
            }
        }

        public Visibility QuestionVisibility
        {
            get
            {
                return _questionVisibility;
            }
            set
            {
                SetProperty(ref _questionVisibility, value);
            }
        }

        public IQuestionBase QuestionViewModel
        {
            get
            {
                return _currentViewModel;
            }
            set
            {
                SetProperty(ref _currentViewModel, value);
            }
        }

        public CurrentQuestionUserControlViewModel(IMultipleChoiceUserControlViewModel multiVM, IYesNoUserControlViewModel ynVM,
            ILongTextUserControlViewModel lngVm, ITextUserControlViewModel txtVm, IButtonUserControlViewModel btnVm,
            ISignatureUserControlViewModel sigVm, IPictureUserControlViewModel picVm, IDateTimeUserControlViewModel dateTimeVm)
		{
			_multipleChoiceViewModel = multiVM;
			_yesNoViewModel = ynVM;
			_longTextViewModel = lngVm;
            _textViewModel = txtVm;
            _buttonViewModel = btnVm;
            _picViewModel = picVm;
            _sigViewModel = sigVm;
            _dateTimeViewModel = dateTimeVm;
		}

		public void LoadQuestion(QuestionItemViewModel questionVM)
		{
            // Collapsed first so the question area stays hidden until the chosen child has been
            // loaded below.
            QuestionVisibility = Visibility.Collapsed;

            // With no question, the header is collapsed, the type, child view model and item are
            // reset to null, and the question area stays hidden.
            if (questionVM == null || questionVM.Question == null)
            {
                HeaderVisibility = Visibility.Collapsed;
                VMQuestionType = null;
                QuestionViewModel = null;
                SetProperty(ref _questionItem, null, "QuestionItem");
                return;
            }

            var questionType = questionVM.Question.AnswerType;
            VMQuestionType = questionType.ToString();
            HeaderVisibility = Visibility.Visible;

            var vm = default(IQuestionBase);

            // Date, Time and DateTime all share the date-time child. Statement uses the button
            // child and also hides the header; for example, a Statement question yields
            // VMQuestionType "Statement", HeaderVisibility Collapsed and QuestionViewModel set to
            // the button view model.
            switch (questionVM.Question.AnswerType)
            {
                case SurveyAnswerType.MultiChoice:
                    vm = _multipleChoiceViewModel;
                    break;
                case SurveyAnswerType.YesNo:
                    vm = _yesNoViewModel;
                    break;
                case SurveyAnswerType.OpenEnded:
                    vm = _longTextViewModel;
                    break;
                case SurveyAnswerType.Numerical:
                    vm = _textViewModel;
                    break;
                case SurveyAnswerType.Statement:
                    vm = _buttonViewModel;
                    HeaderVisibility = Visibility.Collapsed;
                    break;
                case SurveyAnswerType.Picture:
                    vm = _picViewModel;
                    break;
                case SurveyAnswerType.Signature:
                    vm = _sigViewModel;
                    break;
                case SurveyAnswerType.Date:
                case SurveyAnswerType.Time:
                case SurveyAnswerType.DateTime:
                    vm = _dateTimeViewModel;
                    break;
            }

            // The item is assigned before Load so the child loads from the new question; because
            // the child is shared, this replaces whatever question it showed before.
            vm.QuestionItem = questionVM;
            vm.Load();

            QuestionViewModel = vm;
            QuestionItem = questionVM;

			QuestionVisibility = Visibility.Visible;
		}

        /// <summary>
        /// With no child loaded there is nothing to validate, so the answer counts as accepted;
        /// otherwise the child's result decides, with skipped and prompt passed through unchanged.
        /// </summary>
        public async Task<bool> TryAcceptAnswer(bool skipped, bool prompt)
        {
            if (QuestionViewModel == null)
                return true;

            return await QuestionViewModel.TryAcceptAnswer(skipped, prompt);
        }

        public bool Load()
        {
            return true;
        }

        /// <summary>
        /// Hides the question area and clears the current child, returning its result; false means
        /// no child was loaded. QuestionViewModel itself keeps pointing at that child afterwards.
        /// </summary>
        public bool Clear()
        {
            // Clear the question view model.

            QuestionVisibility = Visibility.Collapsed;            

            if (QuestionViewModel != null)
            {
                return QuestionViewModel.Clear();
            }

            return false;
        }
    }
}
