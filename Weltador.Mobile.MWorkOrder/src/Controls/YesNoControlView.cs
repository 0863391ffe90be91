/*
 * Yes/no survey card with two radio buttons, an optional remark field and the Continue button.
 * Each click and each remark edit reruns Validate. Validate enables Continue and shows or hides
 * the remark field according to the question's remark rule. Continue stores "YES" or "NO" with the
 * remark as a completed answer. PopulateAnswer restores an earlier answer and, with AutoComplete,
 * accepts it directly.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework;
using WelriVio.UI.Services;
using Java.Lang;
using Unity;
using Android.Support.V7.Widget;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class YesNoControlView : SurveyQuestionView
	{
		private IDialogService _dialogService;
		private RadioGroup _radioGroup;
		private AppCompatRadioButton _yesButton;
		private AppCompatRadioButton _noButton;
		private AppCompatEditText _remarkText;

		/// <summary>
		/// The controls are built in Initialize, which the build-up here invokes through its
		/// InjectionMethod attribute. They exist only from that point on.
		/// </summary>
		public YesNoControlView( Context context, QuestionData questionData, AnswerData answerData ) : base( context, questionData, answerData )
		{
			Resolver.BuildUp( this );
		}

		[InjectionMethod]
		public void Initialize( IDialogService dialogService )
		{
			_dialogService = dialogService;
			// WeightSum 2 with a weight of 1 on each button gives each button half the row.
			_radioGroup = new RadioGroup( Context )
			                  {
			                      Orientation = Orientation.Horizontal,
			                      LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent ),
			                      WeightSum = 2f
			                  };

			_yesButton = new AppCompatRadioButton( Context, null, Resource.Style.RadioButtonStyle )
			                 {
			                     Gravity = GravityFlags.Left | GravityFlags.CenterVertical,
			                     Text = Localisation.Properties.Resources.Yes,
			                     LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f )
			                 };

			_noButton = new AppCompatRadioButton( Context, null, Resource.Style.RadioButtonStyle )
			                {
			                    Gravity = GravityFlags.Right | GravityFlags.CenterVertical,
			                    Text = Localisation.Properties.Resources.No,
			                    LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 1f )
			                };

			_yesButton.Click += HandleRadioButtonClick;
			_noButton.Click += HandleRadioButtonClick;

			_radioGroup.AddView( _yesButton );
			_radioGroup.AddView( _noButton );

			ContentLayout.AddView( _radioGroup );

			ContinueButton.Visibility = ViewStates.Visible;
			ContinueButton.Click += ProcessAnswer;

			// No Answer for Remarks
			if (Question.RemarkType != SurveyRemarkReqType.NoAnswer)
			{
				// The field exists only when remarks are not set to NoAnswer, and it starts
				// hidden. Later code checks _remarkText for null for this reason.
				_remarkText = new AppCompatEditText( Context )
				                  {
				                      LayoutParameters = new FrameLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent ),
				                      Visibility = ViewStates.Gone
				                  };
				ContentLayout.AddView( _remarkText );
				_remarkText.TextChanged += HandleTextChange;
			}

			ContentLayout.AddView( ContinueButton );
		}

		private void HandleRadioButtonClick( object sender, EventArgs e )
		{
			ContinueButton.Enabled = Validate();
		}

		private void HandleTextChange( object sender, EventArgs e )
		{
			ContinueButton.Enabled = Validate();
		}

		/// <summary>
		/// Only a valid state becomes an answer. CheckedRadioButtonId is -1 when nothing is
		/// checked, which passes Validate only for optional questions and gives a null answer
		/// string.
		/// </summary>
		private void ProcessAnswer( object sender, EventArgs e )
		{
			if( Validate() )
			{
				Answer = new AnswerData
				             {
				                 Answer = _radioGroup.CheckedRadioButtonId < 0 ? null : _radioGroup.CheckedRadioButtonId == _yesButton.Id ? "YES" : "NO",
				                 Remark = _remarkText?.Text,
				                 IsCompleted = true
				             };
			}
		}

		private bool Validate()
		{
			// A dimmed card has its controls disabled, so nothing is valid until the card is
			// reopened.
			if( !_radioGroup.Enabled )
				return false;

			if( !Question.IsOptional )
			{
				if( _radioGroup.CheckedRadioButtonId < 0 )
					return false;
			}

			if( Question.IsOptional )
			{
				if (_radioGroup.CheckedRadioButtonId < 0)
				{
					// This goes through the Answer setter, so it also raises AnswerChanged and
					// dims the card.
					Answer = null;
				}
			}

			if( _remarkText != null )
			{
				// && binds tighter than ||. A remark is therefore required when Yes is checked
				// under remark type Yes, when No is checked under No, or under Always whatever is
				// checked.
				if( _radioGroup.CheckedRadioButtonId == _yesButton.Id && 
                    Question.RemarkType == SurveyRemarkReqType.Yes || 
                    _radioGroup.CheckedRadioButtonId == _noButton.Id && 
                    Question.RemarkType == SurveyRemarkReqType.No || 
                    Question.RemarkType == SurveyRemarkReqType.Always )
				{
					if( _remarkText.Visibility == ViewStates.Gone )
						_remarkText.Visibility = ViewStates.Visible;
					if( TextUtils.IsEmpty( _remarkText.Text ) )
						return false;
				}
				else
				{
					if( _remarkText.Visibility == ViewStates.Visible )
					{
						_remarkText.Visibility = ViewStates.Gone;
						// Clearing the text raises TextChanged and reruns Validate once. The field
						// is Gone by then, so it does not repeat.
						_remarkText.Text = string.Empty;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Reads the controls without calling Validate. A missing required choice or remark is
		/// still returned marked as completed.
		/// </summary>
		public override AnswerData GetPreSavedAnswer()
		{
			// With nothing checked the answer is left empty.
			return new AnswerData
			{
			    Answer = _radioGroup.CheckedRadioButtonId < 0 ? null : _radioGroup.CheckedRadioButtonId == _yesButton.Id ? "YES" : "NO",
			    Remark = _remarkText?.Text,
			    IsCompleted = true
			};
		}

		internal override void PopulateAnswer()
		{
			base.PopulateAnswer();
			if( PreviousAnswer != null && !string.IsNullOrEmpty( PreviousAnswer.Answer ))
			{
                // Any stored value other than YES, in any case, checks No; "yes" checks Yes and is
                // then stored as "YES". Setting the remark text raises TextChanged, so Validate
                // runs and shows the field if the restored choice needs it.
                _radioGroup.Check( "YES".Equals( PreviousAnswer.Answer, StringComparison.OrdinalIgnoreCase ) ? _yesButton.Id : _noButton.Id );
				if( _remarkText != null )
					_remarkText.Text = PreviousAnswer.Remark;
				PreviousAnswer.Answer = PreviousAnswer.Answer.ToUpper();
				if( AutoComplete )
					Answer = PreviousAnswer;
			}
            else if (PreviousAnswer != null && PreviousAnswer.Answer == null && Question.IsOptional && AutoComplete)
            {
                // An optional question saved with no choice is accepted as it stands when
                // AutoComplete is set.
                Answer = PreviousAnswer;
            }

			// This enables Continue whatever Validate last reported; ProcessAnswer still validates
			// before accepting.
			ContinueButton.Enabled = true;
		}
	}
}
