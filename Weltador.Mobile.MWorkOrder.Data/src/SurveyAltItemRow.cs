/*
 * Stores one numbered item under a survey alternative as a row class. Each setter skips unchanged
 * values and otherwise passes its field, the value and the property name to the inherited
 * SetProperty. The class index is unique over AlternativeId and ItemNo together, and AlternativeId
 * is the one Mandatory column.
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
    [Index( Name = "ix_survey_alt_item", Unique = true, Columns = "AlternativeId, ItemNo" )]
	public class SurveyAltItemRow : RowBase
	{
        #region Construction

        public SurveyAltItemRow()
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

        [Column( Storage = "_itemDescription" )]
        public string ItemDescription
        {
            get { return _itemDescription; }
            set
            {
                if (_itemDescription != value)
                {
                    SetProperty( ref _itemDescription, value, "ItemDescription" );
                }
            }
        }

        /// <summary>
        /// A non-nullable long, so a new row holds 0 until set. The unique index pairs it with
        /// AlternativeId: rows with keys (A, 1) and (A, 2) differ, while two rows with (A, 1)
        /// repeat the same key.
        /// </summary>
        [Column( Storage = "_itemNo" )]
        public long ItemNo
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
        #endregion

        #region Fields

        private string _alternativeId;
        private string _itemDescription;
        private long _itemNo;
        #endregion
    }
}
