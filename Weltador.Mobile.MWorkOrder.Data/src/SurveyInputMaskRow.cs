/*
 * Stores one named input mask as a row class with a unique index on MaskId. Each setter only
 * compares the new value with its field and, when they differ, calls the inherited SetProperty
 * with the field, value and property name.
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
    [Index( Name = "ix_survey_input_mask", Unique = true, Columns = "MaskId" )]
	public class SurveyInputMaskRow : RowBase
	{
        #region Construction

        public SurveyInputMaskRow()
            : base()
        {
        }
        #endregion
        #region Properties

        /// <summary>
        /// Nothing in this class parses or validates the mask; any string, including null or empty,
        /// is stored as given.
        /// </summary>
        [Column( Storage = "_mask" )]
        public string Mask
        {
            get { return _mask; }
            set
            {
                if (_mask != value)
                {
                    SetProperty( ref _mask, value, "Mask" );
                }
            }
        }

        [Column( Storage = "_maskDescription" )]
        public string MaskDescription
        {
            get { return _maskDescription; }
            set
            {
                if (_maskDescription != value)
                {
                    SetProperty( ref _maskDescription, value, "MaskDescription" );
                }
            }
        }

        /// <summary>
        /// No column in this class is marked Mandatory. MaskId is a non-nullable long and reads 0
        /// until set, so every unassigned row carries the key 0 under the unique index.
        /// </summary>
        [Column( Storage = "_maskId" )]
        public long MaskId
        {
            get { return _maskId; }
            set
            {
                if (_maskId != value)
                {
                    SetProperty( ref _maskId, value, "MaskId" );
                }
            }
        }

        [Column( Storage = "_maskName" )]
        public string MaskName
        {
            get { return _maskName; }
            set
            {
                if (_maskName != value)
                {
                    SetProperty( ref _maskName, value, "MaskName" );
                }
            }
        }
        #endregion

        #region Fields

        private string _mask;
        private string _maskDescription;
        private long _maskId;
        private string _maskName;
        #endregion
    }
}
