/*
 * Holds organisation and team codes for one numbered row of a task template revision. Contract,
 * RowNo, TaskTemplateId and TaskTemplateRev form a unique index. The three strings are marked
 * mandatory, and RowNo is a non-nullable long that starts at 0. Each setter forwards only a
 * changed value, with the property name, to the inherited SetProperty.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using System;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;

    /// <summary>
    /// Two rows for contract "C1", template "T1", revision "1" can coexist only if their RowNo
    /// values differ, for example 1 and 2. Leaving RowNo at its default 0 on both would repeat the
    /// key.
    /// </summary>
    [Table]
    [Index(Name = "ix_task_temp_role_site_info", Columns = "Contract, RowNo, TaskTemplateId, TaskTemplateRev", Unique = true)]
    public class TaskTempRoleSiteInfoRow : RowBase
    {
        private string _contract;

        private string _orgCode;

        private string _orgContract;

        private long _rowNo;

        private string _taskTemplateId;

        private string _taskTemplateRev;

        private string _teamContract;

        private string _teamId;

        #region Properties

        [Column(Storage = "_contract", Mandatory = true)]
        public string Contract
        {
            get { return this._contract; }
            set
            {
                if (this._contract != value)
                {
                    this.SetProperty(ref this._contract, value, "Contract");
                }
            }
        }

        /// <summary>
        /// OrgCode and OrgContract are optional strings outside the key.
        /// </summary>
        [Column(Storage = "_orgCode")]
        public string OrgCode
        {
            get { return this._orgCode; }
            set
            {
                if (this._orgCode != value)
                {
                    this.SetProperty(ref this._orgCode, value, "OrgCode");
                }
            }
        }

        [Column(Storage = "_orgContract")]
        public string OrgContract
        {
            get { return this._orgContract; }
            set
            {
                if (this._orgContract != value)
                {
                    this.SetProperty(ref this._orgContract, value, "OrgContract");
                }
            }
        }

        /// <summary>
        /// RowNo has no Mandatory flag but, as a plain long, it is never null and defaults to 0.
        /// </summary>
        [Column(Storage = "_rowNo")]
        public long RowNo
        {
            get { return this._rowNo; }
            set
            {
                if (this._rowNo != value)
                {
                    // Assigning the current RowNo, including the initial 0, makes no SetProperty
                    // call.
                    this.SetProperty(ref this._rowNo, value, "RowNo");
                }
            }
        }

        [Column(Storage = "_taskTemplateId", Mandatory = true)]
        public string TaskTemplateId
        {
            get { return this._taskTemplateId; }
            set
            {
                if (this._taskTemplateId != value)
                {
                    this.SetProperty(ref this._taskTemplateId, value, "TaskTemplateId");
                }
            }
        }

        [Column(Storage = "_taskTemplateRev", Mandatory = true)]
        public string TaskTemplateRev
        {
            get { return this._taskTemplateRev; }
            set
            {
                if (this._taskTemplateRev != value)
                {
                    this.SetProperty(ref this._taskTemplateRev, value, "TaskTemplateRev");
                }
            }
        }

        /// <summary>
        /// TeamContract and TeamId are outside the unique index, so changing them never alters the
        /// row's key.
        /// </summary>
        [Column(Storage = "_teamContract")]
        public string TeamContract
        {
            get { return this._teamContract; }
            set
            {
                if (this._teamContract != value)
                {
                    this.SetProperty(ref this._teamContract, value, "TeamContract");
                }
            }
        }

        [Column(Storage = "_teamId")]
        public string TeamId
        {
            get { return this._teamId; }
            set
            {
                if (this._teamId != value)
                {
                    this.SetProperty(ref this._teamId, value, "TeamId");
                }
            }
        }

        #endregion
    }
}
