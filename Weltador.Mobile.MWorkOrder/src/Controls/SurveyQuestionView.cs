/*
 * Base card for one survey question, shown as a CardView. The constructor builds a vertical
 * content area whose header holds the question text and, except for statements, an edit icon. It
 * also creates a Continue button, which this class never adds to the layout; subclasses add it
 * where they need it. Load picks the subclass from the question's answer type. Assigning Answer
 * raises AnswerChanged and dims the card; touching the edit icon re-enables the card and raises
 * BecameActive.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Surveys;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework;
using Java.Interop;
using Unity;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public class SurveyQuestionView : Android.Support.V7.Widget.CardView
    {
        private AnswerData _answer;

		public AnswerData PreviousAnswer { get; set; }
		public QuestionData Question { get; set; }
		public LinearLayout ContentLayout { get; set; }

		public AppCompatTextView QuestionTextView { get; private set; }
		public SurveyNextButton ContinueButton { get; set; }
		public AppCompatImageView EditImage { get; set; }

		public bool IsActive { get; private set; }
		public bool AutoCompleted { get; set; }

		/// <summary>
		/// Question must be non-null, because Initialize reads its text and IsOptional. Subclass
		/// constructor bodies run after this one, so their controls are added below the header.
		/// </summary>
		public SurveyQuestionView( Context context, QuestionData questionData, AnswerData answerData ) : base( context, null, Resource.Attribute.cardViewStyle )
		{
            Question = questionData;
			PreviousAnswer = answerData;
			Initialize();
		}

		private void Initialize()
		{
			MaxCardElevation = 8.0f;
			Radius = 6.0f;
			CardElevation = 8.0f;
            this.SetForegroundGravity( GravityFlags.Center );

			var layoutParams = new FrameLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent );
			// SetMargins takes raw pixels, not dp. The same params object is reused for
			// ContinueButton.
			layoutParams.SetMargins( 10, 10, 10, 10 );
			ContentLayout = new LinearLayout( Context )
			                    {
			                        LayoutParameters = layoutParams,
			                        Orientation = Orientation.Vertical
			                    };
			AddView( ContentLayout );

			var headerLayout = new RelativeLayout( Context );
			ContentLayout.AddView( headerLayout );

			// Statements get no edit icon, so EditImage stays null for them, and every later use
			// checks for null.
			if( GetType() != typeof( StatementControlView ) )
			{
				EditImage = new AppCompatImageView( Context )
				                {
				                    LayoutParameters = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent )
				                };
				var editLayoutParams = ( RelativeLayout.LayoutParams )EditImage.LayoutParameters;
				editLayoutParams.AddRule( LayoutRules.AlignParentRight );
				EditImage.LayoutParameters = editLayoutParams;
				EditImage.SetImageResource( Resource.Drawable.edit );
				// Invisible rather than Gone keeps the icon's space in the header while the card
				// is active.
				EditImage.Visibility = ViewStates.Invisible;
				headerLayout.AddView( EditImage );
			}

			QuestionTextView = new AppCompatTextView( Context )
			                       {
			                           LayoutParameters = new RelativeLayout.LayoutParams( ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent ),
			                           Text = Question.Question
			                       };
			var questionTextViewLayoutParams = ( RelativeLayout.LayoutParams )QuestionTextView.LayoutParameters;
			questionTextViewLayoutParams.AddRule( LayoutRules.CenterHorizontal );
			QuestionTextView.LayoutParameters = questionTextViewLayoutParams;

			// It starts enabled only for optional questions. Going through
			// SurveyNextButton.Enabled, this also sets its opacity to full or quarter.
			ContinueButton = new SurveyNextButton( Context )
			                     {
			                         LayoutParameters = layoutParams,
			                         Gravity = GravityFlags.Center,
			                         Text = Localisation.Properties.Resources.Continue,
			                         Enabled = Question.IsOptional,
			                         Visibility = ViewStates.Gone
			                     };

			headerLayout.AddView( QuestionTextView );
		}

		/// <summary>
		/// Touch handler on the edit icon that reopens an answered card; instruction questions stay
		/// dimmed. It re-enables the controls, raises BecameActive, unhooks itself so the next
		/// DimView can hook it again, and then restores elevation 8 and a white background.
		/// </summary>
		private void HighlightView( object o, View.TouchEventArgs e )
		{
			if( Question.AnswerType == SurveyAnswerType.Instruction )
				return;
			ToggleChildren( ContentLayout, true );
			OnBecameActive();
			if( EditImage != null )
				EditImage.Touch -= HighlightView;
			ContinueButton.Visibility = ViewStates.Visible;
			CardElevation = 8.0f;
			SetCardBackgroundColor( ( int )Color.White );
			if( EditImage != null )
				EditImage.Visibility = ViewStates.Invisible;
		}

		private void ToggleChildren( ViewGroup view, bool enabled )
		{
			if( view.ChildCount > 0 )
			{
				for( int i = 0; i < view.ChildCount; i++ )
				{
					var currentView = view.GetChildAt( i );
					// EditImage is skipped so that it stays enabled. Android only delivers
					// touch-listener events to enabled views, and that touch is how a dimmed card
					// is reopened.
					if( currentView != EditImage )
					{
						// This sets View.Enabled, not SurveyNextButton.Enabled, so the Continue
						// button's opacity does not change here.
						currentView.Enabled = enabled;
						var viewGroup = currentView as ViewGroup;
						if( viewGroup != null )
							ToggleChildren( viewGroup, enabled );
					}
				}
			}
		}

		public AnswerData Answer
		{
			get { return _answer; }
			// Every assignment, null included, raises AnswerChanged and dims the card. There is no
			// check for an unchanged value.
			set
			{
				_answer = value;
                OnAnswerChanged();
			}
		}

		public event EventHandler BecameActive;

		public event EventHandler AnswerChanged;

		protected virtual void OnAnswerChanged()
		{
			AnswerChanged?.Invoke( this, EventArgs.Empty );
			DimView();
		}

		/// <summary>
		/// Answered look: IsActive false, Continue hidden, elevation lowered from 8 to 3, and
		/// controls disabled. The edit icon is shown and hooked so a touch calls HighlightView.
		/// </summary>
		private void DimView()
		{
			IsActive = false;
			ContinueButton.Visibility = ViewStates.Gone;
			CardElevation = 3.0f;
			ToggleChildren( ContentLayout, false );

			if( EditImage != null )
			{
				EditImage.Visibility = ViewStates.Visible;
			    EditImage.Touch += HighlightView;
			}
		}

		public bool AutoComplete { get; internal set; }

		protected virtual void OnBecameActive()
		{
			IsActive = true;
			BecameActive?.Invoke( this, EventArgs.Empty );
		}

		/// <summary>
		/// The three date and time kinds share DateControlView. Any answer type not listed, such as
		/// Instruction, becomes a StatementControlView.
		/// </summary>
		public static SurveyQuestionView Load( Context context, QuestionData question, AnswerData previousAnswer )
		{
			switch( question.AnswerType )
			{
				case SurveyAnswerType.YesNo:
					return new YesNoControlView( context, question, previousAnswer );
				case SurveyAnswerType.OpenEnded:
					return new OpenEndedControlView( context, question, previousAnswer );
				case SurveyAnswerType.Numerical:
					return new NumericControlView( context, question, previousAnswer );
				case SurveyAnswerType.Image:
					return new PictureControlView( context, question, previousAnswer );
				case SurveyAnswerType.Date:
				case SurveyAnswerType.DateTime:
				case SurveyAnswerType.Time:
					return new DateControlView( context, question, previousAnswer );
				case SurveyAnswerType.Signature:
					return new SignatureControlView( context, question, previousAnswer );
				case SurveyAnswerType.MultiChoice:
					return new Surveys.MultiChoiceControlView( context, question, previousAnswer );
				default:
					return new StatementControlView( context, question, previousAnswer );
			}
		}

		/// <summary>
		/// Export makes this method callable from the Java side under the name PopulateAnswer. The
		/// base only marks a restored answer as completed; YesNoControlView calls it before
		/// restoring its own controls.
		/// </summary>
		[Export( "PopulateAnswer" )]
		internal virtual void PopulateAnswer()
		{
			if( PreviousAnswer != null )
				PreviousAnswer.IsCompleted = true;
		}

		public virtual AnswerData GetPreSavedAnswer()
		{
			return null;
		}

		/// <summary>
		/// Returns false whatever prompt is, unless a subclass overrides it.
		/// </summary>
		public virtual async Task<bool> ValidateConfirmationAnswer( bool prompt )
		{
			return await Task.FromResult( false );
		}

		public class SurveyNextButton : Android.Support.V7.Widget.AppCompatButton
        {
            public SurveyNextButton(Android.Content.Context context) : base(context)
            {
            }

            public SurveyNextButton(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public SurveyNextButton(Android.Content.Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
            }

            /// <summary>
            /// This hides the base property rather than overriding it. Only code holding a
            /// SurveyNextButton reference gets the opacity change: 1.0 when enabled, 0.25 when
            /// disabled.
            /// </summary>
            public new bool Enabled
            {
                get { return base.Enabled; }
                set
                {
                    Alpha = value ? 1.0f : 0.25f;
                    base.Enabled = value;
                }
            }
        }
    }
}
