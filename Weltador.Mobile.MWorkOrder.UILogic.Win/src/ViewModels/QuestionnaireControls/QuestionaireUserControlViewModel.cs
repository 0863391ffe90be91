/*
 * Drives a questionnaire shown as one wizard step. A survey runner from ISurveyHandler supplies
 * questions in order; the current one is shown through CurrentQuestionViewModel and accepted ones
 * are kept in AnsweredQuestionsViewModel. LoadSurvey or LoadSurveys sets the runner and calls
 * ContinueSurvey, which pulls questions, replays earlier answers when auto-completion applies and
 * stops at the first question that needs input. Next and Skip validate and save the answer, append
 * it to the answered list and continue, while Previous or picking an answered item unwinds the
 * runner one question per removed item. After each change UpdateWizardCommandStates recomputes
 * which commands are visible, and the wizard's Next or Suspend command saves through the runner
 * into CompletedAnswerSet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using NavigationMode = Windows.UI.Xaml.Navigation.NavigationMode;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI.Observables;
using Microsoft.Practices.ObjectBuilder2;
using Prism.Events;
using WelriVio.UI.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class QuestionaireUserControlViewModel : ViewModelBase, IQuestionnaireUserControlViewModel, INavigationAware, IWizardStep, IWizardNavigationAware
    {
        public ICurrentQuestionUserControlViewModel CurrentQuestionViewModel { get; set; }

        public IAnsweredQuestionsUserControlViewModel AnsweredQuestionsViewModel { get; set; }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        private Visibility _completeVisibility = Visibility.Collapsed;

        public Visibility CompleteVisibility
        {
            get => _completeVisibility;
            set => SetProperty(ref _completeVisibility, value);
        }

        private WizardCommand _suspendCommand;
        private WizardCommand _skipCommand; 
        private WizardCommand _wizardPreviousCommand;
        private WizardCommand _previousCommand; 
        private WizardCommand _wizardNextCommand;
        private WizardCommand _nextCommand; 

        /// <summary>
        /// Commands are exposed in the order they are added in SetupWizardCommands; visibility, not
        /// membership, changes afterwards.
        /// </summary>
        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        private readonly IEventAggregator _eventAggregator;
        private readonly ISurveyHandler _surveyHandler;
        /// <summary>
        /// Null until a Load method has awaited the runner and again after ResetViewModel;
        /// UpdateWizardCommandStates hides every command while it is null.
        /// </summary>
        private ISurveyRunner _runner;
        /// <summary>
        /// True only for the first ContinueSurvey pass after a Load call; it decides whether the
        /// optimised auto-complete path is taken.
        /// </summary>
        private bool _firstRun;
        /// <summary>
        /// Three states: null means the user has not been asked yet, true means earlier answers are
        /// replayed, and false means the user declined. A true value is cleared after each pass,
        /// and RevertToQuestion clears any value.
        /// </summary>
        private bool? _isAutoCompleting;
        /// <summary>
        /// Raised by answer changes, Next and reverting, and cleared by ResetViewModel; OnCancel
        /// asks for confirmation only while it is set.
        /// </summary>
        private bool _dataHasChanged;

        /// <summary>
        /// Set by SaveAnswersAsync from PartialSave or CompleteSurvey; a null result makes that
        /// save report failure.
        /// </summary>
        public AnswerSet CompletedAnswerSet { get; private set; }

        public IEnumerable<WizardCommand> Commands => _commands;

        public QuestionaireUserControlViewModel(ICurrentQuestionUserControlViewModel qvm, 
            IAnsweredQuestionsUserControlViewModel avm, IEventAggregator eventAggregator,
            ISurveyHandler surveyHandler)
        {
            _eventAggregator = eventAggregator;
            _surveyHandler = surveyHandler;
            // The commands are built before the view models are assigned. This works only because
            // UpdateWizardCommandStates returns early while _runner is still null, before it reads
            // AnsweredQuestionsViewModel.
            SetupWizardCommands();

            CurrentQuestionViewModel = qvm;
            AnsweredQuestionsViewModel = avm;
        }

        private void SetupWizardCommands()
        {
            _suspendCommand = new WizardCommand
            {
                Label = Resources.SuspendSurvey,
                Symbol = Symbol.SaveLocal,
                Action = OnSuspendEForm
            };
            _commands.Add(_suspendCommand);

            _skipCommand = new WizardCommand
            {
                Label = Resources.Skip,
                Symbol = Symbol.Redo,
                Action = OnSkip
            };
            _commands.Add(_skipCommand);

            // The wizard's own Previous and Next commands are paired with the survey's Previous
            // and Next; UpdateWizardCommandStates always shows exactly one command of each pair.
            _wizardPreviousCommand = WizardCommand.FromWizardAction(WizardAction.Previous);
            _wizardPreviousCommand.Action = OnWizardPrevious;
            _commands.Add(_wizardPreviousCommand);

            _previousCommand = new WizardCommand
            {
                Label = Resources.Previous,
                Symbol = Symbol.Previous,
                Action = OnPrevious
            };
            _commands.Add(_previousCommand);

            _nextCommand = new WizardCommand
            {
                Label = Resources.Next,
                Symbol = Symbol.Next,
                Action = OnNext
            };
            _commands.Add(_nextCommand);

            _wizardNextCommand = WizardCommand.FromWizardAction(WizardAction.Next);
            _wizardNextCommand.Action = OnWizardNext;
            _commands.Add(_wizardNextCommand);

            var wizardCancelCommand = WizardCommand.FromWizardAction(WizardAction.Cancel);
            wizardCancelCommand.Action = OnCancel;
            _commands.Add(wizardCancelCommand);

            // With no runner yet, this hides every command and collapses Complete.
            UpdateWizardCommandStates();
        }

        // Method to Cancel the Questionnaire.
        private async Task OnCancel(WizardCommandArgs args)
        {
            // Without changes the cancel goes ahead unasked; if the user answers No, the requested
            // action is replaced with None.
            if (_dataHasChanged)
            {
                var result = await ShowDialog(Resources.AnyEnteredInformationWillBeLost) == true;
                if (!result)
                {
                    args.WizardAction = WizardAction.None;
                }
            }
        }

        // Suspends the eForm 
        private async Task OnSuspendEForm(WizardCommandArgs args)
        {
            // A partial save skips answer validation. Only when it succeeds is the action turned
            // into Cancel; on failure the action is left as requested.
            if (await SaveAnswersAsync(partialSave: true))
            {
                args.WizardAction = WizardAction.Cancel;
            }
        }

        // Setting up the WizardActions
        private async Task OnWizardPrevious(WizardCommandArgs args)
        {
            // Handle the WizardAction.Previous command by clearing the view models, which will dismiss the eform
            ResetViewModel();
            // ResetViewModel runs synchronously before the yield, so the handler's Task completes
            // only after the step has been cleared.
            await Task.Yield();
        }

        // Setting up the Previous Action for an eForm
        private async Task OnPrevious(WizardCommandArgs args)
        {
            // We do not want to change the WizardAction for this method as it should not navigate to a different screen
            GoToPreviousQuestion();
            // GoToPreviousQuestion is async void, so this Task can complete while the answer is
            // still being accepted and the revert has not yet happened.
            await Task.Yield();
        }

        private async Task OnNext(WizardCommandArgs args)
        {
            // We do not want to change the WizardAction for this method as it should not navigate to a different screen
            GoToNextQuestion(false);
            await Task.Yield();
        }


        private async Task OnSkip(WizardCommandArgs args)
        {
            // Passing true lets TryAcceptAnswer treat the answer as skipped, and GoToNextQuestion
            // then stores an empty AnswerData in place of any input.
            GoToNextQuestion(true);
            await Task.Yield();
        }

        private async Task OnWizardNext(WizardCommandArgs args)
        {
            // This command is visible only on the last question. A failed validation, save or
            // completion sets the action to None, while success leaves the requested action
            // unchanged.
            if (!await SaveAnswersAsync(partialSave: false))
            {
                args.WizardAction = WizardAction.None;
            }
        }

        private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
        {
            // Other wizard states are ignored; only closing the wizard clears the runner and both
            // question view models.
            if (obj.CurrentWizardState == WizardState.CloseWizard)
            {
                ResetViewModel();
            }

        }

        // Decide if commands should be visible or not
        private void UpdateWizardCommandStates()
        {
            if (_runner == null)
            {
                // During bootstrapping we have no info at all--everything should be hidden
                _suspendCommand.IsVisible = false;
                _skipCommand.IsVisible = false;
                _previousCommand.IsVisible = false;
                _wizardPreviousCommand.IsVisible = false;
                _nextCommand.IsVisible = false;
                _wizardNextCommand.IsVisible = false;
                CompleteVisibility = Visibility.Collapsed;
                return;
            }

            // If no item is loaded, the skip command keeps whatever visibility the previous call
            // gave it.
            QuestionData question = null;
            if (CurrentQuestionViewModel != null && CurrentQuestionViewModel.QuestionItem != null)
            {
                question = CurrentQuestionViewModel.QuestionItem.Question;
                _skipCommand.IsVisible = question.IsOptional;
            }

            // The survey counts as being on its first question while nothing has been answered.
            // Suspend needs at least one answer and the runner's permission for partial saves.
            var firstQuestion = AnsweredQuestionsViewModel.AnsweredQuestions == null || 
                AnsweredQuestionsViewModel.AnsweredQuestions.Count == 0;
            _suspendCommand.IsVisible = !firstQuestion && _runner.IsPartialSaveAllowed();

            // Going back inside the survey needs an answered item; otherwise the wizard's Previous
            // replaces it and dismisses the form.
            _previousCommand.IsVisible = !firstQuestion;
            _wizardPreviousCommand.IsVisible = !_previousCommand.IsVisible;      

            // A missing question or a Group question ends the survey. The exception is a Group
            // question with a parent while the runner still has a next question: that case returns
            // false, so Next is shown and the wizard's Next is hidden.
            var lastQuestion = question == null || question.QuestionType == QuestionType.Group;
            if (question != null && question.HasParentQuestion && _runner.HasNextQuestion())
            {
                lastQuestion = false;
            }

            _nextCommand.IsVisible = !lastQuestion;
            
            _wizardNextCommand.IsVisible = !_nextCommand.IsVisible;

            // Example: a Group question with empty text, or no question at all, shows Complete. A
            // Group question with text still hides it.
            var showComplete = question == null || (question.QuestionType == QuestionType.Group &&
                                              string.IsNullOrEmpty(question.Question));
            CompleteVisibility = showComplete ? Visibility.Visible : Visibility.Collapsed;
        }

        // If there is an event of question change (an answer has been added), update the bool (which will be used in the OnCancel method)
        private void OnQuestionChangedEvent(Events.Events.QuestionChangedEventArgs obj)
        {
            _dataHasChanged = true;
        }

        // When previous question has been selected, go back to that question
        private void OnPreviousQuestionSelected(object sender, PrevousQuestionEventArgs e)
        {
            if (e.QuestionItem != null)
            {
                RevertToQuestion(e.QuestionItem);
            }
        }

        // For loading in a specific eform
        public async void LoadSurvey(SurveyEntryPoint entryPoint, string surveyId)
        {
            // Async void means callers cannot await loading. _firstRun is set only after the
            // runner arrives and just before ContinueSurvey, which consumes it.
            _runner = await _surveyHandler.GetSurveyRunnerAsync(entryPoint, surveyId);
            _firstRun = true;
            ContinueSurvey();
        }

        // For loading in all survey's associated with an entry point
        public async void LoadSurveys(SurveyEntryPoint entryPoint)
        {
            _runner = await _surveyHandler.GetSurveyRunnerAsync(entryPoint);
            _firstRun = true;
            ContinueSurvey();
        }

        private async void ContinueSurvey()
        {
            // A question on screen that is unanswered or not completed is kept, so this method
            // does nothing. GoToNextQuestion marks the answer completed before calling here so the
            // loop can advance.
            if (CurrentQuestionViewModel != null && CurrentQuestionViewModel.QuestionItem != null
                && (CurrentQuestionViewModel.QuestionItem.Answer == null || !CurrentQuestionViewModel.QuestionItem.Answer.IsCompleted))
            {
                return;
            }

            AnsweredQuestionsViewModel.ClearSelection();

            // A copy of the answered list is extended and assigned back only once the loop has
            // finished.
            var items = new List<QuestionItemViewModel>();

            if (AnsweredQuestionsViewModel.AnsweredQuestions != null)
            {
                items.AddRange(AnsweredQuestionsViewModel.AnsweredQuestions);
            }

            // On the first pass with auto-complete disallowed, the question is not asked. Replay
            // is forced on, but answers keep their stored IsCompleted flag, so only previously
            // completed answers are passed through.
            var optimisedAutoComplete = _firstRun && !_runner.IsAutoCompleteAllowed();
            if (optimisedAutoComplete)
            {
                _isAutoCompleting = true;
            }

            while (true)
            {
                var loadQuestion = false;

                // Each pass takes the runner's next question and any answer stored for it earlier;
                // the question can be null when the runner has nothing left.
                var question = _runner.GetNextQuestion();
                var @ans = _runner.GetPreviousAnswer(question);

                // Picture questions never trigger the auto-complete prompt themselves, though a
                // decision already made still applies to them.
                if (question != null && question.AnswerType == SurveyAnswerType.Picture)
                {
                    loadQuestion = true;
                }

                var item = new QuestionItemViewModel {Question = question, Answer = ans};

                if (ans != null)
                {
                    // The user is asked at most once per pass, at the first stored answer found
                    // while no decision exists.
                    if (!_isAutoCompleting.HasValue && _runner.IsAutoCompleteAllowed() && !loadQuestion)
                    {
                        _isAutoCompleting = await AskToDoAutoCompleteAsync();
                    }

                    if (_isAutoCompleting.GetValueOrDefault())
                    {
                        var finalStatement = question != null && question.IsFinalStatement;
                        // Final statements are never marked completed by replay, so the loop stops
                        // on them and shows them for input.
                        if (!optimisedAutoComplete && !finalStatement)
                        {
                            ans.IsCompleted = true;
                        }
                    }
                    else
                    {
                        // When the user declined, every stored answer is reopened. The loop then
                        // stops at the first such question, which is shown prefilled.
                        ans.IsCompleted = false;
                    }
                }

                // A completed answer moves the item to the answered list and is saved to the
                // runner before the next GetNextQuestion call; anything else is loaded as the
                // current question and ends the loop.
                if (ans != null && ans.IsCompleted)
                {
                    items.Add(item);
                    _runner.SaveAnswer(question, ans);
                }
                else
                {
                    CurrentQuestionViewModel.LoadQuestion(item);
                    break;
                }

                // A completed answer with no question means the runner is exhausted, so the loop
                // ends without loading anything.
                if (question == null)
                {
                    break;
                }
            }

            // Only a true decision is cleared, so a later pass may ask again. A declined decision
            // stays false until RevertToQuestion clears it.
            if (_isAutoCompleting.GetValueOrDefault())
            {
                _isAutoCompleting = null;
            }

            if (CurrentQuestionViewModel != null && CurrentQuestionViewModel.QuestionItem != null)
            {
                Title = CurrentQuestionViewModel.QuestionItem.Question.Section.Header;
            }

            _firstRun = false;
            AnsweredQuestionsViewModel.AnsweredQuestions = items;
            AnsweredQuestionsViewModel.GoToEndOfList();
            UpdateWizardCommandStates();
        }

        private async Task<bool> AskToDoAutoCompleteAsync()
        {
            return await ShowDialog(Resources.EFormHasAnswers);
        }

        /// <summary>
        /// This handler can be reached only while the answered list is non-empty, because the
        /// survey's Previous is hidden otherwise; the target is therefore the most recently
        /// answered item.
        /// </summary>
        private async void GoToPreviousQuestion()
        {
            // The answer is accepted without requiring it to be valid. If it fails, the view still
            // goes back to the last answered question without saving; otherwise the runner saves
            // the answer before reverting.
            var validated = await CurrentQuestionViewModel.TryAcceptAnswer(false, false);
            var question = AnsweredQuestionsViewModel.AnsweredQuestions.LastOrDefault();
            if (!validated)
            {
                RevertToQuestion(question);  
                return;
            }

            // If the runner rejects the save, the current question stays on screen and nothing is
            // unwound.
            if (_runner.SaveAnswer(CurrentQuestionViewModel.QuestionItem.Question, CurrentQuestionViewModel.QuestionItem.Answer))
            {
                RevertToQuestion(question);
            }
        }

        /// <summary>
        /// This handles NextQuestionChangeEvent the same way as the Next command, without skipping.
        /// </summary>
        private void NextQuestion(object obj)
        {
            GoToNextQuestion(false);
        }

        private async void GoToNextQuestion(bool skipped)
        {

            // The second argument is true here, whereas Previous passes false, so moving forward
            // requires the answer to be accepted under the stricter check.
            var validated = await CurrentQuestionViewModel.TryAcceptAnswer(skipped, true);
            if (!validated)
            {
                return;
            }

            _dataHasChanged = true;

            var ans = CurrentQuestionViewModel.QuestionItem.Answer;
            // A skip, or a missing answer, stores an empty AnswerData so the runner always
            // receives an answer object.
            if (skipped || ans == null)
            {
                CurrentQuestionViewModel.QuestionItem.Answer = new AnswerData();
            }
            if (CurrentQuestionViewModel.QuestionItem.Answer != null)
            {
                // Marking the answer completed is what lets ContinueSurvey pass its guard and
                // advance; without it, the call below would return at once.
                CurrentQuestionViewModel.QuestionItem.Answer.IsCompleted = true;
            }

            if (_runner.SaveAnswer(CurrentQuestionViewModel.QuestionItem.Question, CurrentQuestionViewModel.QuestionItem.Answer))
            {
                var items = new List<QuestionItemViewModel>();

                if (AnsweredQuestionsViewModel.AnsweredQuestions != null)
                {
                    items.AddRange(AnsweredQuestionsViewModel.AnsweredQuestions);
                }

                // The accepted item is appended here, and ContinueSurvey copies this list and adds
                // any auto-completed items after it.
                items.Add(CurrentQuestionViewModel.QuestionItem);
                AnsweredQuestionsViewModel.AnsweredQuestions = items;
                AnsweredQuestionsViewModel.GoToEndOfList();
                ContinueSurvey();
            }
        }

        private void RevertToQuestion(QuestionItemViewModel question)
        {
            _isAutoCompleting = null;
            _dataHasChanged = true;
            // This is the live list, not a copy: it is emptied from the end in place and then
            // replaced by a new copy.
            var items = AnsweredQuestionsViewModel.AnsweredQuestions;

            // The current item is appended so that it is unwound as well. Example: answered
            // [A,B,C] with D current, reverting to B, pops D and C with two CancelLastQuestion
            // calls, then loads B and leaves [A].
            items.Add(CurrentQuestionViewModel.QuestionItem);
            while (items.Count > 0)
            {
                var item = items[items.Count - 1];

                items.Remove(item);
                // The target item itself triggers no runner cancel; it is reopened as not
                // completed and shown for editing.
                if (item == question)
                {
                    item.Answer.IsCompleted = false;
                    CurrentQuestionViewModel.LoadQuestion(item);
                    break;
                }

                // If the target is never found, every item is removed and cancelled and nothing
                // new is loaded.
                _runner.CancelLastQuestion(false);
            }

            if (CurrentQuestionViewModel != null && CurrentQuestionViewModel.QuestionItem != null)
            {
                Title = CurrentQuestionViewModel.QuestionItem.Question.Section.Header;
            }

            AnsweredQuestionsViewModel.AnsweredQuestions = new List<QuestionItemViewModel>(items);
            UpdateWizardCommandStates();
        }

        // When saving the answers (e.g. next point) 
        private async Task<bool> SaveAnswersAsync(bool partialSave)
        {
            // A partial save neither validates nor saves the current answer; it only fills picture
            // data for answered items and asks the runner for a partial answer set.
            if (partialSave)
            {
                await SetupPicDataAsync();
                CompletedAnswerSet = await _runner.PartialSave();
                return CompletedAnswerSet != null;
            }

            var validated = await CurrentQuestionViewModel.TryAcceptAnswer(false, true);
            if (!validated)
            {
                return false;
            }

            // With no current item, success is reported without saving, and CompletedAnswerSet
            // keeps its previous value.
            if (CurrentQuestionViewModel.QuestionItem != null)
            {
                await SetupPicDataAsync();

                // The survey is completed only after the runner accepts the final answer; a
                // rejected save reports failure with no completion attempt.
                if (_runner.SaveAnswer(CurrentQuestionViewModel.QuestionItem.Question, CurrentQuestionViewModel.QuestionItem.Answer))
                {
                    CompletedAnswerSet = await _runner.CompleteSurvey();
                    return CompletedAnswerSet != null;
                }

                return false;
            }

            return true;
        }

        private async Task SetupPicDataAsync()
        {
            // Only items in the answered list get their image bytes filled in, and the list must
            // be non-null here.
            foreach (var question in AnsweredQuestionsViewModel.AnsweredQuestions)
            {
                if (question.Question.AnswerType == SurveyAnswerType.Signature)
                {
                    if (question.Files != null && question.Files.Any())
                    {
                        // A signature keeps only the first file entry: its key becomes the PicData
                        // key and its value becomes the bytes, replacing any earlier PictureData.
                        var image = question.Files.FirstOrDefault();
                        var picData = new List<PicData> {new PicData(image.Key, "Signature") {ImageData = image.Value}};
                        question.Answer.PictureData = picData;
                    }
                }
                else if (question.Question.AnswerType == SurveyAnswerType.MultiplePictures)
                {
                    if (question.Answer.PictureData != null)
                    {
                        foreach (var image in question.Answer.PictureData)
                        {
                            // Pictures that already hold bytes are left alone; the others are read
                            // from the Pictures library by their stored path.
                            if (image.ImageData == null)
                            {
                                var file = await KnownFolders.PicturesLibrary.GetFileAsync(image.Filepath);
                                if (file != null)
                                {
                                    var data = await FileIO.ReadBufferAsync(file);
                                    image.ImageData = data.ToArray();
                                }
                            }
                        }
                    }
                }
            }
        }

        // Simple yes/no dialog
        private async Task<bool> ShowDialog(string warning)
        {
            // The result stays false unless the Yes callback runs, so only an explicit Yes returns
            // true.
            var result = false;
            var messageDialog = new MessageDialog(warning, string.Empty);
            messageDialog.Commands.Add(new UICommand(Resources.Yes, cmd => result = true));
            messageDialog.Commands.Add(new UICommand(Resources.No, cmd => result = false));

            await messageDialog.ShowAsync();
            return result;
        }

        public void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
            // Only a fresh navigation subscribes to events; other navigation modes leave the
            // subscriptions untouched.
            if (e.NavigationMode == NavigationMode.New)
            {
                OnNavigatedTo_W(e, e.NavigationMode, state);
            }
        }

        // A survey step in a wizard is told here of each arrival (the wizard passes no
        // NavigationEventArgs); each follows its leaving, which unsubscribed.
        public void OnNavigatedTo_W(NavigationEventArgs e, NavigationMode navigationMode, IDictionary<string, object> state)
        {
            _eventAggregator.GetEvent<NextQuestionChangeEvent>().Subscribe(NextQuestion);
            _eventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
            _eventAggregator.GetEvent<QuestionChangedEvent>().Subscribe(OnQuestionChangedEvent);

            AnsweredQuestionsViewModel.Changed += OnPreviousQuestionSelected;
        }

        /// <summary>
        /// The suspending argument is ignored; leaving through the wizard is handled the same way
        /// as a normal navigation away.
        /// </summary>
        public void OnNavigatedFrom_W(NavigationEventArgs e, object suspending, Dictionary<string, object> state)
        {
            OnNavigatedFrom(e, state);
        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
             if (e?.Uri?.ToString() != "app://external")
            {
                _eventAggregator.GetEvent<NextQuestionChangeEvent>().Unsubscribe(NextQuestion);
                _eventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
                _eventAggregator.GetEvent<QuestionChangedEvent>().Unsubscribe(OnQuestionChangedEvent);

                AnsweredQuestionsViewModel.Changed -= OnPreviousQuestionSelected;

                ResetViewModel();
            }
        }

        private void ResetViewModel()
        {
            // With the runner cleared, the next UpdateWizardCommandStates call hides every
            // command, though nothing here triggers that call.
            _runner = null;
            _dataHasChanged = false;
            CompleteVisibility = Visibility.Collapsed;

            if (CurrentQuestionViewModel != null)
            {
                CurrentQuestionViewModel.Clear();
            }

            if (AnsweredQuestionsViewModel != null)
            {
                AnsweredQuestionsViewModel.AnsweredQuestions = null;
            }
        }
    }
}
