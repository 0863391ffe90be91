using WelriVio.Data;


namespace Weltador.Mobile.MWorkOrder.Data
{
	public partial class SurveyQuestionRow : RowBase
	{
		private string _alternativeId;
		private FndBoolean? _confirmAnswer;
		private string _connectedSurvey;
		private string _defaultAnswer;
		private string _defaultMultipleAnswer;
		private string _dependentMultipleValues;
		private double? _dependentQuestion;
		private string _dependentValue;
		private string _introText;
		private long? _maskId;
		private long? _noOfSelectableAnswers;
		private FndBoolean? _optional;
		private string _question;
		private long _questionId;
		private double? _questionNo;
		private SurveyRemarkReqType? _remarkRequired;
		private SurveyAnswerType? _surveyAnswerType;
		private string _surveyDescription;
		private string _surveyId;
		private SurveyTerminateQueType? _terminatingQuestion;
		private string _terminatingText;
		public SurveyQuestionRow()
		{
		}
		
		/// <summary>
		/// Column storage for property <see cref="AlternativeId"/>.
		/// </summary>
		[Column(Storage = "_alternativeId")]
		public string AlternativeId
		{
			get 
			{
				return _alternativeId; 
			}
			set
			{
				if ( _alternativeId != value )
				{
					SetProperty(ref _alternativeId, value, "AlternativeId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ConfirmAnswer"/>.
		/// </summary>
		[Column(Storage = "_confirmAnswer")]
		public FndBoolean? ConfirmAnswer
		{
			get 
			{
				return _confirmAnswer; 
			}
			set
			{
				if ( _confirmAnswer != value )
				{
					SetProperty(ref _confirmAnswer, value, "ConfirmAnswer");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="ConnectedSurvey"/>.
		/// </summary>
		[Column(Storage = "_connectedSurvey")]
		public string ConnectedSurvey
		{
			get 
			{
				return _connectedSurvey; 
			}
			set
			{
				if ( _connectedSurvey != value )
				{
					SetProperty(ref _connectedSurvey, value, "ConnectedSurvey");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DefaultAnswer"/>.
		/// </summary>
		[Column(Storage = "_defaultAnswer")]
		public string DefaultAnswer
		{
			get 
			{
				return _defaultAnswer; 
			}
			set
			{
				if ( _defaultAnswer != value )
				{
					SetProperty(ref _defaultAnswer, value, "DefaultAnswer");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DefaultMultipleAnswer"/>.
		/// </summary>
		[Column(Storage = "_defaultMultipleAnswer")]
		public string DefaultMultipleAnswer
		{
			get 
			{
				return _defaultMultipleAnswer; 
			}
			set
			{
				if ( _defaultMultipleAnswer != value )
				{
					SetProperty(ref _defaultMultipleAnswer, value, "DefaultMultipleAnswer");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DependentMultipleValues"/>.
		/// </summary>
		[Column(Storage = "_dependentMultipleValues")]
		public string DependentMultipleValues
		{
			get 
			{
				return _dependentMultipleValues; 
			}
			set
			{
				if ( _dependentMultipleValues != value )
				{
					SetProperty(ref _dependentMultipleValues, value, "DependentMultipleValues");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DependentQuestion"/>.
		/// </summary>
		[Column(Storage = "_dependentQuestion")]
		public double? DependentQuestion
		{
			get 
			{
				return _dependentQuestion; 
			}
			set
			{
				if ( _dependentQuestion != value )
				{
					SetProperty(ref _dependentQuestion, value, "DependentQuestion");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="DependentValue"/>.
		/// </summary>
		[Column(Storage = "_dependentValue")]
		public string DependentValue
		{
			get 
			{
				return _dependentValue; 
			}
			set
			{
				if ( _dependentValue != value )
				{
					SetProperty(ref _dependentValue, value, "DependentValue");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="IntroText"/>.
		/// </summary>
		[Column(Storage = "_introText")]
		public string IntroText
		{
			get 
			{
				return _introText; 
			}
			set
			{
				if ( _introText != value )
				{
					SetProperty(ref _introText, value, "IntroText");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="MaskId"/>.
		/// </summary>
		[Column(Storage = "_maskId")]
		public long? MaskId
		{
			get 
			{
				return _maskId; 
			}
			set
			{
				if ( _maskId != value )
				{
					SetProperty(ref _maskId, value, "MaskId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="NoOfSelectableAnswers"/>.
		/// </summary>
		[Column(Storage = "_noOfSelectableAnswers")]
		public long? NoOfSelectableAnswers
		{
			get 
			{
				return _noOfSelectableAnswers; 
			}
			set
			{
				if ( _noOfSelectableAnswers != value )
				{
					SetProperty(ref _noOfSelectableAnswers, value, "NoOfSelectableAnswers");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Optional"/>.
		/// </summary>
		[Column(Storage = "_optional")]
		public FndBoolean? Optional
		{
			get 
			{
				return _optional; 
			}
			set
			{
				if ( _optional != value )
				{
					SetProperty(ref _optional, value, "Optional");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="Question"/>.
		/// </summary>
		[Column(Storage = "_question")]
		public string Question
		{
			get 
			{
				return _question; 
			}
			set
			{
				if ( _question != value )
				{
					SetProperty(ref _question, value, "Question");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="QuestionId"/>.
		/// </summary>
		[Column(Storage = "_questionId")]
		public long QuestionId
		{
			get 
			{
				return _questionId; 
			}
			set
			{
				if ( _questionId != value )
				{
					SetProperty(ref _questionId, value, "QuestionId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="QuestionNo"/>.
		/// </summary>
		[Column(Storage = "_questionNo")]
		public double? QuestionNo
		{
			get 
			{
				return _questionNo; 
			}
			set
			{
				if ( _questionNo != value )
				{
					SetProperty(ref _questionNo, value, "QuestionNo");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="RemarkRequired"/>.
		/// </summary>
		[Column(Storage = "_remarkRequired")]
		public SurveyRemarkReqType? RemarkRequired
		{
			get 
			{
				return _remarkRequired; 
			}
			set
			{
				if ( _remarkRequired != value )
				{
					SetProperty(ref _remarkRequired, value, "RemarkRequired");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="SurveyAnswerType"/>.
		/// </summary>
		[Column(Storage = "_surveyAnswerType")]
		public SurveyAnswerType? SurveyAnswerType
		{
			get 
			{
				return _surveyAnswerType; 
			}
			set
			{
				if ( _surveyAnswerType != value )
				{
					SetProperty(ref _surveyAnswerType, value, "SurveyAnswerType");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="SurveyDescription"/>.
		/// </summary>
		[Column(Storage = "_surveyDescription")]
		public string SurveyDescription
		{
			get 
			{
				return _surveyDescription; 
			}
			set
			{
				if ( _surveyDescription != value )
				{
					SetProperty(ref _surveyDescription, value, "SurveyDescription");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="SurveyId"/>.
		/// </summary>
		[Column(Storage = "_surveyId", Mandatory = true)]
		public string SurveyId
		{
			get 
			{
				return _surveyId; 
			}
			set
			{
				if ( _surveyId != value )
				{
					SetProperty(ref _surveyId, value, "SurveyId");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="TerminatingQuestion"/>.
		/// </summary>
		[Column(Storage = "_terminatingQuestion")]
		public SurveyTerminateQueType? TerminatingQuestion
		{
			get 
			{
				return _terminatingQuestion; 
			}
			set
			{
				if ( _terminatingQuestion != value )
				{
					SetProperty(ref _terminatingQuestion, value, "TerminatingQuestion");
				}
			}
		}

		
		/// <summary>
		/// Column storage for property <see cref="TerminatingText"/>.
		/// </summary>
		[Column(Storage = "_terminatingText")]
		public string TerminatingText
		{
			get 
			{
				return _terminatingText; 
			}
			set
			{
				if ( _terminatingText != value )
				{
					SetProperty(ref _terminatingText, value, "TerminatingText");
				}
			}
		}

	}
}
