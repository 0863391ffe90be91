/*
 * Stores one recorded survey answer as a row class, keyed by a unique index on AnswerId. Beside
 * the answer text it keeps optional references: SurveyId, QuestionId, AlternativeId, ItemNo and
 * ResponseId. Their names match columns of the other survey row classes, but nothing in this class
 * looks them up or checks that they exist. Each setter skips a value equal to the stored one and
 * otherwise calls the inherited SetProperty with the field, the value and the property name.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
	using System;
	using WelriVio.Data;
	using WelriVio.Database;
	using WelriVio.Utility;

	/// <summary>
	/// Provides a local data representation of business objects originated from the OWNER Survey.
	/// </summary>
    [Table]
    [Index( Name = "ix_survey_answer", Unique = true, Columns = "AnswerId" )]
	public class SurveyAnswerRow : RowBase
	{
        #region Construction

        public SurveyAnswerRow()
            : base()
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Not Mandatory here, unlike AlternativeId on the alternative and item rows, so an answer
        /// may be stored without one.
        /// </summary>
        [Column( Storage = "_alternativeId" )]
        public string AlternativeId
        {
            get { return _alternativeId; }
            set
            {
                if (_alternativeId != value)
                {
                    SetProperty( ref _alternativeId, value, "AlternativeId" );
                }
            }
        }

        [Column( Storage = "_answer" )]
        public string Answer
        {
            get { return _answer; }
            set
            {
                if (_answer != value)
                {
                    SetProperty( ref _answer, value, "Answer" );
                }
            }
        }

        /// <summary>
        /// Stored separately from DateCreated; neither setter fills in the other or the current
        /// time.
        /// </summary>
        [Column( Storage = "_answerDateTime" )]
        public DateTime? AnswerDateTime
        {
            get { return _answerDateTime; }
            set
            {
                if (_answerDateTime != value)
                {
                    SetProperty( ref _answerDateTime, value, "AnswerDateTime" );
                }
            }
        }

        /// <summary>
        /// Not marked Mandatory, but as a non-nullable long it can never be null. A new row reports
        /// 0 until assigned, so under the unique index two unassigned rows would share the key 0.
        /// </summary>
        [Column( Storage = "_answerId" )]
        public long AnswerId
        {
            get { return _answerId; }
            set
            {
                if (_answerId != value)
                {
                    SetProperty( ref _answerId, value, "AnswerId" );
                }
            }
        }

        [Column( Storage = "_companyId" )]
        public string CompanyId
        {
            get { return _companyId; }
            set
            {
                if (_companyId != value)
                {
                    SetProperty( ref _companyId, value, "CompanyId" );
                }
            }
        }

        [Column( Storage = "_dateCreated" )]
        public DateTime? DateCreated
        {
            get { return _dateCreated; }
            set
            {
                if (_dateCreated != value)
                {
                    SetProperty( ref _dateCreated, value, "DateCreated" );
                }
            }
        }

        [Column( Storage = "_empNo" )]
        public string EmpNo
        {
            get { return _empNo; }
            set
            {
                if (_empNo != value)
                {
                    SetProperty( ref _empNo, value, "EmpNo" );
                }
            }
        }

        /// <summary>
        /// Nullable here, whereas SurveyAltItemRow.ItemNo is a plain long. An answer can therefore
        /// leave the item empty, while an item row always has a number.
        /// </summary>
        [Column( Storage = "_itemNo" )]
        public long? ItemNo
        {
            get { return _itemNo; }
            set
            {
                if (_itemNo != value)
                {
                    SetProperty( ref _itemNo, value, "ItemNo" );
                }
            }
        }

        [Column( Storage = "_questionId" )]
        public long? QuestionId
        {
            get { return _questionId; }
            set
            {
                if (_questionId != value)
                {
                    SetProperty( ref _questionId, value, "QuestionId" );
                }
            }
        }

        [Column( Storage = "_remark" )]
        public string Remark
        {
            get { return _remark; }
            set
            {
                if (_remark != value)
                {
                    SetProperty( ref _remark, value, "Remark" );
                }
            }
        }

        /// <summary>
        /// A nullable long that no setter in this class assigns or derives from AnswerId.
        /// </summary>
        [Column( Storage = "_responseId" )]
        public long? ResponseId
        {
            get { return _responseId; }
            set
            {
                if (_responseId != value)
                {
                    SetProperty( ref _responseId, value, "ResponseId" );
                }
            }
        }

        [Column( Storage = "_surveyId" )]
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
        #endregion

        #region Fields

        private string _alternativeId;
        private string _answer;
        private DateTime? _answerDateTime;
        private long _answerId;
        private string _companyId;
        private DateTime? _dateCreated;
        private string _empNo;
        private long? _itemNo;
        private long? _questionId;
        private string _remark;
        private long? _responseId;
        private string _surveyId;
        #endregion
    }
}
