/*
 * Stores one survey header as a row class, keyed by a unique index on SurveyId, its only Mandatory
 * column. SurveyAnswerRow has a SurveyId column of the same type, though no code in either class
 * relates the two. Each setter skips a value equal to the stored one and otherwise calls the
 * inherited SetProperty with the field, value and property name. Dates, texts and states are
 * stored as given, and no property reads another.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	using System;
	using System.ComponentModel;
	using WelriVio.Data;
	using WelriVio.Database;
	using WelriVio.Utility;

	/// <summary>
	/// Provides a local data representation of business objects originated from the OWNER Survey.
	/// </summary>
    [Table]
    [Index( Name = "ix_survey", Unique = true, Columns = "SurveyId" )]
	public class SurveyRow : RowBase
	{
        #region Construction

        public SurveyRow()
            : base()
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Nothing orders ClosingDate after CreDate; both accept any value or null.
        /// </summary>
        [Column( Storage = "_closingDate" )]
        public DateTime? ClosingDate
        {
            get { return _closingDate; }
            set
            {
                if (_closingDate != value)
                {
                    SetProperty( ref _closingDate, value, "ClosingDate" );
                }
            }
        }

        [Column( Storage = "_creDate" )]
        public DateTime? CreDate
        {
            get { return _creDate; }
            set
            {
                if (_creDate != value)
                {
                    SetProperty( ref _creDate, value, "CreDate" );
                }
            }
        }

        [Column( Storage = "_description" )]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty( ref _description, value, "Description" );
                }
            }
        }

        /// <summary>
        /// FinalText and IntroText are free text held as given; no length or content limit is
        /// applied here.
        /// </summary>
        [Column( Storage = "_finalText" )]
        public string FinalText
        {
            get { return _finalText; }
            set
            {
                if (_finalText != value)
                {
                    SetProperty( ref _finalText, value, "FinalText" );
                }
            }
        }

        [Column( Storage = "_introText" )]
        public string IntroText
        {
            get { return _introText; }
            set
            {
                if (_introText != value)
                {
                    SetProperty( ref _introText, value, "IntroText" );
                }
            }
        }

        /// <summary>
        /// Declared as a string rather than a boolean type, so the setter compares text. Two values
        /// that differ only in letter case count as a change and reach SetProperty.
        /// </summary>
        [Column( Storage = "_isAnonymous" )]
        public string IsAnonymous
        {
            get { return _isAnonymous; }
            set
            {
                if (_isAnonymous != value)
                {
                    SetProperty( ref _isAnonymous, value, "IsAnonymous" );
                }
            }
        }

        [Column( Storage = "_masterEmployment" )]
        public string MasterEmployment
        {
            get { return _masterEmployment; }
            set
            {
                if (_masterEmployment != value)
                {
                    SetProperty( ref _masterEmployment, value, "MasterEmployment" );
                }
            }
        }

        /// <summary>
        /// Kept as one string; nothing in this class splits it into separate events or relates it
        /// to Objstate.
        /// </summary>
        [Column( Storage = "_objevents" )]
        public string Objevents
        {
            get { return _objevents; }
            set
            {
                if (_objevents != value)
                {
                    SetProperty( ref _objevents, value, "Objevents" );
                }
            }
        }

        /// <summary>
        /// As in the service contract row, the enum Objstate and the string State are separate
        /// fields, and setting one leaves the other unchanged.
        /// </summary>
        [Column( Storage = "_objstate" )]
        public SurveyStates? Objstate
        {
            get { return _objstate; }
            set
            {
                if (_objstate != value)
                {
                    SetProperty( ref _objstate, value, "Objstate" );
                }
            }
        }

        /// <summary>
        /// Stored regardless of IsAnonymous; nothing in this class clears PersonId when a survey is
        /// anonymous.
        /// </summary>
        [Column( Storage = "_personId" )]
        public string PersonId
        {
            get { return _personId; }
            set
            {
                if (_personId != value)
                {
                    SetProperty( ref _personId, value, "PersonId" );
                }
            }
        }

        [Column( Storage = "_state" )]
        public string State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    SetProperty( ref _state, value, "State" );
                }
            }
        }

        /// <summary>
        /// Mandatory and the single column of the unique index, but the setter accepts null or
        /// empty text like any other string.
        /// </summary>
        [Column( Storage = "_surveyId", Mandatory = true )]
        public string SurveyId
        {
            get { return _surveyId; }
            set
            {
                if (_surveyId != value)
                {
                    SetProperty( ref _surveyId, value, "SurveyId" );
                }
            }
        }

        [Column( Storage = "_surveyName" )]
        public string SurveyName
        {
            get { return _surveyName; }
            set
            {
                if (_surveyName != value)
                {
                    SetProperty( ref _surveyName, value, "SurveyName" );
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Backing fields named by each Column's Storage value. All start null and change only
        /// through the setters above.
        /// </summary>
        private DateTime? _closingDate;
        private DateTime? _creDate;
        private string _description;
        private string _finalText;
        private string _introText;
        private string _isAnonymous;
        private string _masterEmployment;
        private string _objevents;
        private SurveyStates? _objstate;
        private string _personId;
        private string _state;
        private string _surveyId;
        private string _surveyName;
        #endregion
    }
}
