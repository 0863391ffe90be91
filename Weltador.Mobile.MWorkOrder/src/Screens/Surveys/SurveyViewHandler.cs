/*
 * Drives a survey one question at a time and shows each question as a view in a container. On
 * first attach it fetches a runner in the background and asks it for the next question, adding a
 * section header when the section changes and then appending the question view. A changed answer
 * is saved and the next question is fetched, until the runner has none left and the survey
 * completes. Views are keyed by question position, so reactivating an earlier question removes and
 * cancels every later one, and a reattach rebuilds the views from these dictionaries. The end is
 * reported through SurveyClosed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Controls;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework;
using WelriVio.UI.Services;
using Unity;

namespace Weltador.Mobile.MWorkOrder.Screens.Surveys
{
	public class SurveyViewHandler
	{
		private ISurveyHandler _surveyHandler;
		private IDialogService _dialogService;
		
		private readonly SurveyEntryPoint _entryPoint;
		private readonly string[] _surveyIds;
		
		private ViewGroup _containerView;
		private ScrollView _scrollView;

		/// <summary>
		/// Cleared when the user reactivates an earlier question, and otherwise set by the user's
		/// reply to the auto-complete prompt.
		/// </summary>
		private bool _autoComplete = true;
		private bool _promptForAutoComplete = true;
		
		public ISurveyRunner SurveyRunner { get; private set; }
		/// <summary>
		/// Keys are 1-based positions in the order asked, so the largest key equals Count.
		/// </summary>
		private readonly Dictionary<int, CardView> _questionsAsked = new Dictionary<int, CardView>();
		/// <summary>
		/// Keyed by the position of the first question in each section, so a header is redrawn just
		/// before that question.
		/// </summary>
		private readonly Dictionary<int, SurveySectionContainer> _surveySections = new Dictionary<int, SurveySectionContainer>();

		private SurveyQuestionView _currentQuestion;
		private SurveySection _currentSection;
		private AnswerData _previousAnswer;

		private AnswerSet _completedAnswerSet;
		
		public bool IsCompleted { get; private set; }
		
		public event EventHandler<SurveyResult> SurveyClosed;
		public event EventHandler<ISurveyRunner> SurveyLoaded;

		private IActivityService _activityService;
		
		public SurveyViewHandler(SurveyNavParam navParam)
		{
			if (navParam != null)
			{
				_entryPoint = navParam.EntryPoint;
				_surveyIds = navParam.SurveyIds;
			}
			else
			{
				_entryPoint = SurveyEntryPoint.ForEmployee();
				_surveyIds = null;
			}
			
			Resolver.BuildUp(this);
		}

		[InjectionMethod]
		public void Initialize(
			ISurveyHandler surveyHandler,
			IDialogService dialogService,
			IActivityService activityService)
		{
			_surveyHandler = surveyHandler;
			_dialogService = dialogService;

			_activityService = activityService;
		}
		
		public void DetachFromView()
		{
			// Only the views are dropped; the runner and both dictionaries stay, so AttachToView
			// can rebuild the screen.
			_containerView.RemoveAllViews();
			_scrollView = null;
			_containerView = null;
		}
		
		public void AttachToView(ViewGroup containerView)
		{
			if (_containerView != null)
			{
				throw new InvalidOperationException("Already attached to a view");
			}
			
			_containerView = containerView;

			var parent = _containerView.Parent;

			// The nearest ScrollView ancestor is the one scrolled to the bottom as questions are
			// added.
			while (parent != null)
			{
				if (parent is ScrollView scrollView)
				{
					_scrollView = scrollView;
					break;
				}

				parent = parent.Parent;
			}

			if (SurveyRunner == null)
			{
				// First time, load the survey
				Task.Run(LoadSurvey);
			}
			else
			{
				// View was destroyed since last time we were attached - restore work
				RestoreSurvey();
			}
		}

		public async Task<bool> PartialSave()
		{
			if (SurveyRunner.IsPartialSaveAllowed())
			{
				var canSave = true;

				// Typed answers are validated first; a failed validation skips saving but still
				// returns true.
				if (_currentQuestion?.Question.AnswerType == SurveyAnswerType.OpenEnded ||
				    _currentQuestion?.Question.AnswerType == SurveyAnswerType.Numerical)
				{
					canSave = await _currentQuestion.ValidateConfirmationAnswer(true);
				}

				if (canSave)
				{
					AnswerData ans = null;
					// With three questions asked, Count is 3 and key 3 is the newest question
					// view.
					if (_questionsAsked.TryGetValue(_questionsAsked.Count, out var lastQuestion))
					{
						ans = ((SurveyQuestionView)lastQuestion).GetPreSavedAnswer();
					}

					if (SurveyRunner.SaveAnswer(_currentQuestion.Question, ans))
					{
						_completedAnswerSet = await SurveyRunner.PartialSave();
						CloseSurvey();
					}
				}

				return true;
			}

			return false;
		}
		
		private async Task LoadSurvey()
		{
			try
			{
				SurveyRunner = await _surveyHandler.GetSurveyRunnerAsync(_entryPoint, _surveyIds);
			}
			catch (Exception exception)
			{
				// A failed fetch is shown, then the survey closes as cancelled, so the caller still
				// gets a result instead of an empty screen.
				await _dialogService.ShowException(exception, true, Resources.Error, null);
				_activityService.CurrentActivity?.RunOnUiThread(() => SurveyClosed?.Invoke(this, SurveyResult.FromCancelled()));
				return;
			}
			// SurveyLoaded is raised here without switching to the UI thread, while the first
			// question is posted to it.
			SurveyLoaded?.Invoke(this, SurveyRunner);
			_activityService.CurrentActivity?.RunOnUiThread(GetNextQuestion);
		}

		private void RestoreSurvey()
		{
			SurveyLoaded?.Invoke(this, SurveyRunner);

			foreach(var question in _questionsAsked)
			{
				if(question.Value is SurveyQuestionView questionView)
				{
					// A header keyed by this question's position is re-added just before the
					// question.
					if (_surveySections.ContainsKey(question.Key))
					{
						var sectionContainer = _surveySections[question.Key];
						var sectionView = new TextView(_containerView.Context)
						{
							Text = sectionContainer.SurveySection.Header
						};

						_containerView.AddView(sectionView);

						sectionContainer.SectionView = sectionView;
						_currentSection = sectionContainer.SurveySection;
					}

					_containerView.AddView(questionView);
					questionView.AutoComplete = _autoComplete;
				}
			}

			_scrollView.Post(()=>
			{
				_scrollView?.FullScroll(FocusSearchDirection.Down);
			});
		}

		private void CloseSurvey()
		{
			// If completing or partially saving produced no answer set, the survey closes with the
			// no-surveys result.
			var result = _completedAnswerSet == null
			    ? SurveyResult.FromNoSurveys()
			    : SurveyResult.FromAnswerSet(_completedAnswerSet);

			SurveyClosed?.Invoke(this, result);
		}
		
		private async void GetNextQuestion()
		{
			// A null question means the runner has nothing left to ask.
			var question = SurveyRunner.GetNextQuestion();
			if (question != null)
			{
				await GetPreviousAnswer(question);

				AddSection(question.Section);
				AddQuestionToView(question);
			}
			else
			{
				// IsCompleted is set only if at least one question was shown, so a survey with no
				// questions is never marked complete.
				if (_questionsAsked.Count > 0 && !IsCompleted)
				{
					IsCompleted = true;
				}

				_completedAnswerSet = await SurveyRunner.CompleteSurvey();
				
				CloseSurvey();
			}
		}

		private void AddQuestionToView(QuestionData question)
		{
			var questionView = SurveyQuestionView.Load(_containerView.Context, question, _previousAnswer);

			questionView.AutoComplete = _autoComplete;
			questionView.AnswerChanged += QuestionAnswerChanged;
			questionView.BecameActive += ActiveQuestionViewChanged;
			
			_currentQuestion = questionView;
			_containerView.AddView(questionView);
			// The position is Count + 1, so the fourth question asked gets key 4.
			_questionsAsked.Add(_questionsAsked.Count + 1, questionView);

			_scrollView.Post(() =>
			{
				_scrollView?.FullScroll(FocusSearchDirection.Down);
			});

			questionView.PopulateAnswer();
		}
		
		private class SurveySectionContainer
		{
			public View SectionView { get; set; }

			public SurveySection SurveySection { get; set; }
		}

		private void ActiveQuestionViewChanged(object sender, EventArgs e)
		{
			_autoComplete = false;
			// Reactivating a question stops auto-completing, and the prompt may appear again when
			// the runner allows it.
			_promptForAutoComplete = SurveyRunner.IsAutoCompleteAllowed();

			var questionView = sender as SurveyQuestionView;
			// Example: activating question 2 of 5 removes 5, then 4, then 3; the descending order
			// makes each CancelLastQuestion undo the runner's latest question first.
			var questionNo = (from x in _questionsAsked where x.Value == questionView select x.Key).Single();

			( from x in _questionsAsked where x.Key > questionNo orderby x.Key descending select x).ToList().ForEach(x =>
			{
				_questionsAsked.Remove(x.Key);

				if (x.Value is SurveyQuestionView surveyQuestionView)
				{
					surveyQuestionView.AnswerChanged -= QuestionAnswerChanged;
					surveyQuestionView.BecameActive -= ActiveQuestionViewChanged;

					// Cancel last and don't go back in changes when the current question changes (implicitly saving current view)
					SurveyRunner.CancelLastQuestion(false);
				}

				_containerView.RemoveView(x.Value);
			
				if (_surveySections.ContainsKey(x.Key))
				{
					var sectionContainer = _surveySections[x.Key];
					_containerView.RemoveView(sectionContainer.SectionView);
					_surveySections.Remove(x.Key);
				}
			});

			_currentSection = _surveySections.Last().Value?.SurveySection;
			_currentQuestion = questionView;
		}

		private void QuestionAnswerChanged(object sender, EventArgs eventArgs)
		{
			var questionView = sender as SurveyQuestionView;
			
			// Events from views already removed by a reactivation are ignored.
			if(!_questionsAsked.Any(x => x.Value == questionView))
			{
				return;
			}

			if (questionView.Question.AnswerType == SurveyAnswerType.Picture)
			{
				// always next for image answers since its closed multiple choice not checkbox
				GetNextQuestion();
			}
			else if((questionView.Question.IsOptional && questionView.Answer == null) || questionView.Answer.IsCompleted)
			{
				// An optional question left unanswered is saved as null; any other answer is saved
				// only once it reports itself completed.
				SurveyRunner.SaveAnswer(questionView.Question, questionView.Answer);
				GetNextQuestion();
			}
		}

		private async Task GetPreviousAnswer(QuestionData question)
		{
			_previousAnswer = SurveyRunner.GetPreviousAnswer(question);

			if (_previousAnswer == null)
			{
				return;
			}

			// Only default answers trigger the prompt, and only once until an earlier question is
			// reactivated.
			if (_previousAnswer.IsDefaultAnswer && _promptForAutoComplete)
			{
				_autoComplete = await _dialogService.Confirm(
					Resources.Complete,
					Resources.EFormHasAnswers,
					Resources.Yes);
				
				_promptForAutoComplete = false;
			}
		}

		private void AddSection(SurveySection surveySection)
		{
			// A header is added only when the section differs from the previous question's
			// section.
			if (!surveySection.Equals(_currentSection))
			{
				var sectionView = new TextView(_containerView.Context)
				{
					Text = surveySection.Header
				};

				_currentSection = surveySection;
				_containerView.AddView(sectionView);
				// Count + 1 is the position the next question will get, since AddQuestionToView
				// runs right after this with the same Count.
				_surveySections.Add(
					_questionsAsked.Count + 1,
					new SurveySectionContainer
					{
						SectionView = sectionView, 
						SurveySection = surveySection
					});
			}
		}
	}
}
