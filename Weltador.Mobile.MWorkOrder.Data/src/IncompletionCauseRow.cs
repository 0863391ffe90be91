/*
 * A database-mapped lookup row of incompletion causes. Each property stores its value in the
 * private field its Column attribute names and passes changes to RowBase.SetProperty only when the
 * value differs.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
	/// <summary>
	/// Lookup table of incompletion causes; Method says what a cause is used for ("T" for tasks).
	/// </summary>
	[Table]
	[Index(Name = "ix_incompletion_cause", Columns = "IncompletionCause", Unique = true)]
	public class IncompletionCauseRow : RowBase
	{
        private string _incompletionCause;
        private string _description;
        private string _method;

        /// <summary>
        /// This is the only mandatory column, and it is the one the unique index covers, so each
        /// cause code names one row.
        /// </summary>
        [Column(Storage = "_incompletionCause", Mandatory = true)]
        public string IncompletionCause
        {
            get { return _incompletionCause; }
            set
            {
                if (_incompletionCause != value)
                {
                    SetProperty(ref _incompletionCause, value, "IncompletionCause");
                }
            }
        }

        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value, "Description");
                }
            }
        }

        /// <summary>
        /// Not declared mandatory, so a cause row can be stored with Method left null.
        /// </summary>
        [Column(Storage = "_method")]
        public string Method
        {
            get { return _method; }
            set
            {
                if (_method != value)
                {
                    SetProperty(ref _method, value, "Method");
                }
            }
        }
	}
}
