/*
 * Shows an assistant that arrives as async intent extra data, one step at a time, in a label, a
 * description and an edit box, and ties four views to its Previous, Next, Cancel and Finish
 * commands. When the assistant reports a change of step, the step is redrawn on the UI thread.
 * Text the user types goes back into a dynamic assistant's current step. The _showingStep flag
 * keeps text written by the code apart from text typed by the user. The assistant handlers added
 * at creation are removed in OnDestroy, and the Closed handler sets the result and finishes.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Assistants;
using WelriVio.Framework.UI.Pages;
using WelriVio.UI.Controls;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Images;

namespace WelriVio.Framework.UI.DynamicAssistants
{
	/// <summary>
	/// Android base activity for dynamic assistant dialog.
	/// </summary>
	/// <remarks>
	/// Shows the assistant handed over with StartActivityForResultAsync one step at a time: the
	/// step's label, description and (for a dynamic assistant) the value it asks for, with the
	/// assistant's Previous, Next, Cancel and Finish commands. Closing the assistant ends the
	/// activity, Ok when it finished.
	/// </remarks>
	[Activity(Label = "Dynamic Assistant Dialog")]
	public class DynamicAssistantDialogActivity : SessionActivity, IDialogActivity
	{
		private AssistantBase _assistant;
		private TextView _stepLabel;
		private TextView _stepDescription;
		private EditText _stepValue;
		/// <summary>
		/// True only while ShowStep fills the views, so the TextChanged handler doesn't write a
		/// freshly shown value back into the step.
		/// </summary>
		private bool _showingStep;

		/// <inheritdoc />
		public bool NavigationBackHandled => true;

		/// <inheritdoc />
		protected override void OnCreateWithSession(Bundle savedInstanceState)
		{
			// Layout setup happens in OnCreateWithSession, so it runs only once a session is
			// available.
			SetContentView(Resource.Layout.DynamicAssistantDialogActivity);

			_assistant = GetIntentAsyncExtraData() as AssistantBase;
			// With no assistant there is nothing to show, so the activity finishes before any view
			// lookup or subscription; OnDestroy's null check covers this path.
			if (_assistant == null)
			{
				Finish();
				return;
			}

			Title = _assistant.Title;
			_stepLabel = FindViewById<TextView>(Resource.Id.assistant_step_label);
			_stepDescription = FindViewById<TextView>(Resource.Id.assistant_step_description);
			_stepValue = FindViewById<EditText>(Resource.Id.assistant_step_value);
			_stepValue.TextChanged += (sender, args) =>
			{
				if (!_showingStep && _assistant is DynamicAssistantPage dynamicAssistant && dynamicAssistant.CurrentStep != null)
					dynamicAssistant.CurrentStep.Value = _stepValue.Text;
			};

			Bind(FindViewById<View>(Resource.Id.assistant_previous), _assistant.Commands.Previous);
			Bind(FindViewById<View>(Resource.Id.assistant_next), _assistant.Commands.Next);
			Bind(FindViewById<View>(Resource.Id.assistant_cancel), _assistant.Commands.Cancel);
			Bind(FindViewById<View>(Resource.Id.assistant_finish), _assistant.Commands.Finish);

			_assistant.PropertyChanged += Assistant_PropertyChanged;
			_assistant.Closed += Assistant_Closed;
			ShowStep();
		}

		public override void OnBackPressed()
		{
			// The task is discarded and base is not called, so back never finishes the activity
			// directly; any close comes through the Closed event.
			_ = _assistant?.Commands.Cancel.ExecuteAsync();
		}

		protected override void OnDestroy()
		{
			if (_assistant != null)
			{
				_assistant.PropertyChanged -= Assistant_PropertyChanged;
				_assistant.Closed -= Assistant_Closed;
			}
			base.OnDestroy();
		}

		private void Bind(View view, AssistantCommandItem item)
		{
			// An image button gets the item's icon as a 24 by 24 black drawable, a plain Button
			// gets its text, and any other view gets neither.
			if (view is ImageButton imageButton)
				imageButton.SetImageDrawable(new UmaImageView(this, item.Icon, Color.Black).ToDrawable(24, 24));
			else if (view is Button button)
				button.Text = item.Text;
			view.Click += async (sender, args) => await item.ExecuteAsync();
			void Update()
			{
				view.Visibility = item.IsVisible ? ViewStates.Visible : ViewStates.Gone;
				view.Enabled = item.IsEnabled;
			}
			// Update runs once now and again after every property change of the item, always
			// through RunOnUiThread.
			item.PropertyChanged += (sender, args) => RunOnUiThread(Update);
			Update();
		}

		private void Assistant_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Either property name leads to a redraw, since a change of step may be reported under
			// either one.
			if (e.PropertyName == nameof(AssistantBase.ActiveStep) || e.PropertyName == nameof(DynamicAssistantPage.CurrentStep))
				RunOnUiThread(ShowStep);
		}

		private void ShowStep()
		{
			string label = null;
			string description = null;
			DynamicAssistantStep valueStep = null;
			// For an AssistantPage valueStep stays null, so the edit box is hidden; any other
			// assistant type shows an empty label.
			switch (_assistant)
			{
				case DynamicAssistantPage dynamicAssistant:
					valueStep = dynamicAssistant.CurrentStep;
					label = valueStep?.Label;
					description = valueStep?.Description;
					break;
				case AssistantPage assistant:
					label = assistant.CurrentStep?.Label;
					description = assistant.CurrentStep?.Description;
					break;
			}

			_showingStep = true;
			_stepLabel.Text = label;
			_stepDescription.Text = description;
			_stepDescription.Visibility = string.IsNullOrEmpty(description) ? ViewStates.Gone : ViewStates.Visible;
			_stepValue.Visibility = valueStep == null ? ViewStates.Gone : ViewStates.Visible;
			_stepValue.Text = valueStep?.Value?.ToString();
			_showingStep = false;
		}

		private void Assistant_Closed(object sender, EventArgs e)
		{
			RunOnUiThread(() =>
			{
				// A null Result counts as Canceled, just like any result other than Ok.
				SetResult(_assistant.Result != null && _assistant.Result.Is(AppData.Execution.ExecuteResult.Ok) ? Result.Ok : Result.Canceled);
				Finish();
			});
		}
	}
}
