/*
 * Holds one maintenance priority: a description and a mandatory PriorityId that the Index
 * attribute makes unique. It also carries a PriorityCategory value outside the Column-mapped
 * fields.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using Weltador.Mobile.MWorkOrder.Data.Enumerations;
    using WelriVio.Data;

    [Table]
    [Index(Name = "ix_maintenance_priority", Columns = "PriorityId", Unique = true)]
    public class MaintenancePriorityRow : RowBase
    {
        #region private variable 
        private string _description;
        private string _priorityId;
        #endregion

        #region Public Properties
        [Column(Storage = "_description")]
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    SetProperty(ref _description, value);
                }
            }
        }

        /// <summary>
        /// Mandatory is set only on PriorityId, which is also the unique index column, so
        /// Description may be left unset.
        /// </summary>
        [Column(Storage = "_priorityId", Mandatory = true)]
        public string PriorityId
        {
            get { return _priorityId; }
            set
            {
                if (_priorityId != value)
                {
                    SetProperty(ref _priorityId, value);
                }
            }
        }

        /// <summary>
        /// This property has no Column attribute and is a plain auto-property, so assigning it
        /// never calls SetProperty.
        /// </summary>
        public PriorityCategory PriorityCategory { get; set; }
        #endregion
    }
}
