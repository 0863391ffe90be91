/*
 * Runs a survey inside a fragment and re-raises its end, or a go-back, as SurveyClosed for the
 * host. The navigation parameter lives in the Arguments bundle. The SurveyViewHandler is created
 * in OnCreate, attached to the inflated layout in OnCreateView and detached in OnDestroyView, so
 * it keeps its state while only the view is rebuilt. Inside a WizardDialog the save button goes on
 * the dialog's toolbar rather than the fragment's menu.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace Weltador.Mobile.MWorkOrder.Screens.Surveys
{
	public class SurveyFragment : FormFragment
	{
		public event EventHandler<SurveyResult> SurveyClosed;

		private ActionMenuItem _saveButton;
		private LinearLayout _linearLayout;
		private SurveyViewHandler _surveyViewHandler;
		
		private SurveyNavParam NavParam
		{
			get => NavigationHelper.GetNavigationParameter<SurveyNavParam>(Arguments);
			// Storing the parameter in Arguments, rather than in a field, lets it be read again
			// when the system recreates the fragment.
			set {
				if (value != null)
				{
					var args = new Bundle();
					NavigationHelper.SetNavigationParameter(args, value);
					Arguments = args;
				}
				else
				{
					Arguments = null;
				}
			}
		}

		public static SurveyFragment NewInstance(SurveyNavParam navParam)
		{
			return new SurveyFragment{NavParam = navParam};
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			_surveyViewHandler = new SurveyViewHandler(NavParam);
			_surveyViewHandler.SurveyLoaded += OnSurveyLoaded;
			_surveyViewHandler.SurveyClosed += OnSurveyClosed;
		}

		private void OnSurveyLoaded(object sender, ISurveyRunner surveyRunner)
		{
			if (surveyRunner.IsPartialSaveAllowed())
			{
				// The handler raises SurveyLoaded again each time it is reattached, so the button
				// is built only once.
				if (_saveButton == null)
				{
					_saveButton = new ActionMenuItem(Localisation.Properties.Resources.Save)
					{
						ShowAsAction = ShowAsAction.Always, OnSelected = async (item, eventArgs) => { await _surveyViewHandler.PartialSave(); }
					};

					if (!(ParentFragment is Dialogs.WizardDialog))
					{
						AddActionMenuItem(_saveButton);
					}
				}
				
				switch (ParentFragment)
				{
					case Dialogs.WizardDialog wizardDialog:
						Activity.RunOnUiThread(() =>
						{
							wizardDialog.Toolbar.Menu.Add(_saveButton);
							// Removing before adding keeps a single subscription when this runs
							// again after a reattach.
							wizardDialog.OnActionMenuItemClicked -= ActionMenuItemClicked;
							wizardDialog.OnActionMenuItemClicked += ActionMenuItemClicked;
						});
						break;
				}
			}
		}
		
		private void ActionMenuItemClicked(object o, IMenuItem item)
		{
			// The wizard reports every toolbar click here, so only the save button's id triggers a
			// save.
			if (item.ItemId == _saveButton?.Id)
			{
				_saveButton?.OnSelected(_saveButton, item);
			}
		}

		private void OnSurveyClosed(object sender, SurveyResult surveyResult)
		{
			SurveyClosed?.Invoke(this, surveyResult);
		}

		protected override void OnGoBack()
		{
			SurveyClosed?.Invoke(this, SurveyResult.FromCancelled());
		}

		public override View OnCreateView(
		    LayoutInflater inflater,
		    ViewGroup container,
		    Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.FragmentSurvey, container, false);

			_linearLayout = view.FindViewById<LinearLayout>(Resource.Id.masterLinearLayout);
			_surveyViewHandler.AttachToView(_linearLayout);

			return view;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			_surveyViewHandler.DetachFromView();
		}
	}
}
