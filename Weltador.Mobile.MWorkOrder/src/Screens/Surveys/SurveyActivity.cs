/*
 * Hosts a survey in a full-screen activity and turns its end into an activity result. A
 * SurveyViewHandler does the survey work. Across configuration changes the activity hands that
 * handler to its next instance through OnRetainCustomNonConfigurationInstance, unsubscribing and
 * detaching it first. The new instance then resubscribes and attaches it again, so the handler
 * rebuilds its views instead of reloading the survey. Back is passed to the navigation service
 * unless the entry point's workflow is McfMaterialSurvey.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
using Unity;
using WelriVio.UI.Controls;
using WelriVio.Framework;

namespace Weltador.Mobile.MWorkOrder.Screens.Surveys
{
	[Activity(Label = "SurveyActivity", Theme = "@style/Theme.MWO.NoActionBar")]
	public class SurveyActivity : UmaActivity
	{
		private INavigationService _navigation = null;
		private bool _blockBackButton;
		
		private ActionMenuItem _saveButton;
		private LinearLayout _linearLayout;
		private SurveyViewHandler _surveyViewHandler;

		public class RetainDataContainer : Java.Lang.Object
		{
			public SurveyViewHandler SurveyViewHandler { get; set; }
		}
		
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			
			Resolver.BuildUp(this);
			
			SetContentView(Resource.Layout.FragmentSurvey);

			Title = Localisation.Properties.Resources.EForms;

			_linearLayout = FindViewById<LinearLayout>(Resource.Id.masterLinearLayout);

			var navParam = NavigationHelper.GetNavigationParameter<SurveyNavParam>(Intent);

			// A null nav param or entry point leaves the back button enabled.
			_blockBackButton = (navParam?.EntryPoint?.Workflow == MobileWorkflowType.McfMaterialSurvey);
			
			// A retained handler already holds the runner and the asked questions; only a fresh
			// start builds a new one, which loads the survey on attach.
			if (LastCustomNonConfigurationInstance is RetainDataContainer retainDataContainer)
			{
				_surveyViewHandler = retainDataContainer.SurveyViewHandler;
			}
			else
			{
				_surveyViewHandler = new SurveyViewHandler(navParam);
			}

			_surveyViewHandler.SurveyLoaded += OnSurveyLoaded;
			_surveyViewHandler.SurveyClosed += OnSurveyClosed;

			_surveyViewHandler.AttachToView(_linearLayout);
		}
		
		private void OnSurveyClosed(object sender, SurveyResult surveyResult)
		{
			var resultIntent = new Intent();
			SetResultAsyncExtraData(resultIntent, surveyResult);
			// A cancelled result maps to Canceled and any other result maps to Ok, with the result
			// data carried on the intent.
			SetResult(surveyResult.Cancelled ? Result.Canceled : Result.Ok, resultIntent);
			
			Finish();
		}

		public override Java.Lang.Object OnRetainCustomNonConfigurationInstance()
		{
			_surveyViewHandler.SurveyLoaded -= OnSurveyLoaded;
			_surveyViewHandler.SurveyClosed -= OnSurveyClosed;
			
			// Detaching empties the old layout so the handler's views can be added to the new
			// activity's layout.
			_surveyViewHandler.DetachFromView();

			return new RetainDataContainer {SurveyViewHandler = _surveyViewHandler};
		}

		private void OnSurveyLoaded(object sender, ISurveyRunner surveyRunner)
		{
			// The save button is offered only when the runner allows saving part of the survey.
			if (surveyRunner.IsPartialSaveAllowed())
			{
				_saveButton = new ActionMenuItem(Localisation.Properties.Resources.Save)
				{
					ShowAsAction = ShowAsAction.Always, OnSelected = async (item, eventArgs) => { await _surveyViewHandler.PartialSave(); }
				};
				AddActionMenuItem(_saveButton);
				InvalidateOptionsMenu();
			}
		}
		
		/// <summary>
		/// Base handling is never called, so back does nothing when it is blocked or when there is
		/// nowhere to navigate back to.
		/// </summary>
		public override void OnBackPressed()
		{
			// Do not allow user to go back if the survey is too far in.
			if (_navigation.CanNavigateBack() && !_blockBackButton)
			{
				// Set as complete when user goes back from last question so that any link-ups will not cancel the survey.
				SetResult(_surveyViewHandler.IsCompleted ? Result.Ok : Result.Canceled);
				_navigation.NavigateBack();
			}
		}

		[InjectionMethod]
		public void Initialize(INavigationService navigation)
		{
			_navigation = navigation;
		}

	}
}
