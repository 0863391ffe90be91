/*
 * Stores one survey alternative as a row class, keyed by a unique index on AlternativeId, its only
 * Mandatory column. Each setter compares the new value with its field and calls the inherited
 * SetProperty with the field, value and property name only when they differ.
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
    [Index( Name = "ix_survey_alternative", Unique = true, Columns = "AlternativeId" )]
	public class SurveyAlternativeRow : RowBase
	{
        #region Construction

        public SurveyAlternativeRow()
            : base()
        {
        }
        #endregion
        #region Properties

        [Column( Storage = "_alternativeId", Mandatory = true )]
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
        /// A nullable long with no bound checked here, so zero, negative numbers and null are all
        /// stored as given. Nothing in this class compares it with the number of item rows.
        /// </summary>
        [Column( Storage = "_noOfSelectableAnswers" )]
        public long? NoOfSelectableAnswers
        {
            get { return _noOfSelectableAnswers; }
            set
            {
                if (_noOfSelectableAnswers != value)
                {
                    SetProperty( ref _noOfSelectableAnswers, value, "NoOfSelectableAnswers" );
                }
            }
        }

        /// <summary>
        /// C# lets the property share its name with its enum type, so the field declaration below
        /// still resolves to the enum. Null means no type has been set.
        /// </summary>
        [Column( Storage = "_surveyAlternativeType" )]
        public SurveyAlternativeType? SurveyAlternativeType
        {
            get { return _surveyAlternativeType; }
            set
            {
                if (_surveyAlternativeType != value)
                {
                    SetProperty( ref _surveyAlternativeType, value, "SurveyAlternativeType" );
                }
            }
        }
        #endregion

        #region Fields

        private string _alternativeId;
        private string _description;
        private long? _noOfSelectableAnswers;
        private SurveyAlternativeType? _surveyAlternativeType;
        #endregion
    }
}
