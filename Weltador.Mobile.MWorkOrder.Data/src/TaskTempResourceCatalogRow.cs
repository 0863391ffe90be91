/*
 * Holds one resource catalog line for a task template as typed properties mapped to table columns.
 * The unique index spans Contract, TaskTempResourceSeq, TaskTemplateId, TaskTemplateRev and
 * WorkListNo. The three string parts are marked mandatory, while the two long parts are
 * non-nullable and so always hold a number, zero on a new instance. Each setter compares the new
 * value against its backing field and hands only a differing value, with the property name, to the
 * inherited SetProperty. The team, organisation and pricing columns are strings or nullables and
 * take no part in the key.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using System;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;

    /// <summary>
    /// The column list is split with + across two lines. Joining two literals still yields a
    /// constant, which attribute arguments require. The trailing space inside the first literal
    /// keeps "TaskTempResourceSeq, TaskTemplateId, " separated from "TaskTemplateRev" once joined.
    /// </summary>
    [Table]
    [Index(Name = "ix_task_temp_resource_catalog", Columns = "Contract, TaskTempResourceSeq, TaskTemplateId, "
                                                             + "TaskTemplateRev, WorkListNo", Unique = true)]
    public class TaskTempResourceCatalogRow : RowBase
    {
        private string _catalogNo;

        private string _catalogNoContract;

        private string _company;

        private string _contract;

        /// <summary>
        /// FixedResource is nullable, so an unset value stays distinct from either flag value.
        /// </summary>
        private FndBoolean? _fixedResource;

        private string _orgCode;

        private string _orgContract;

        private string _priceSource;

        private string _resourceDescription;

        private string _resourceId;

        /// <summary>
        /// ResourceSeq is a nullable long and is separate from the non-nullable TaskTempResourceSeq
        /// that belongs to the key.
        /// </summary>
        private long? _resourceSeq;

        /// <summary>
        /// SalesPrice is a nullable double: null and 0.0 differ, so assigning 0.0 to an unset row
        /// calls SetProperty.
        /// </summary>
        private double? _salesPrice;

        /// <summary>
        /// Non-nullable key part: it defaults to 0 and can never be null.
        /// </summary>
        private long _taskTempResourceSeq;

        private string _taskTemplateId;

        private string _taskTemplateRev;

        private string _teamContract;

        private string _teamId;

        /// <summary>
        /// WorkListNo is the last key column and, like TaskTempResourceSeq, is a plain long with a
        /// default of 0.
        /// </summary>
        private long _workListNo;
        #region Properties

        [Column(Storage = "_catalogNo")]
        public string CatalogNo
        {
            get { return this._catalogNo; }
            set
            {
                if (this._catalogNo != value)
                {
                    this.SetProperty(ref this._catalogNo, value, "CatalogNo");
                }
            }
        }

        [Column(Storage = "_catalogNoContract")]
        public string CatalogNoContract
        {
            get { return this._catalogNoContract; }
            set
            {
                if (this._catalogNoContract != value)
                {
                    this.SetProperty(ref this._catalogNoContract, value, "CatalogNoContract");
                }
            }
        }

        [Column(Storage = "_company")]
        public string Company
        {
            get { return this._company; }
            set
            {
                if (this._company != value)
                {
                    this.SetProperty(ref this._company, value, "Company");
                }
            }
        }

        /// <summary>
        /// Contract is marked mandatory and is the first column of the unique index.
        /// </summary>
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

        [Column(Storage = "_fixedResource")]
        public FndBoolean? FixedResource
        {
            get { return this._fixedResource; }
            set
            {
                if (this._fixedResource != value)
                {
                    this.SetProperty(ref this._fixedResource, value, "FixedResource");
                }
            }
        }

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
        /// PriceSource is a free string; nothing in this row ties it to SalesPrice.
        /// </summary>
        [Column(Storage = "_priceSource")]
        public string PriceSource
        {
            get { return this._priceSource; }
            set
            {
                if (this._priceSource != value)
                {
                    this.SetProperty(ref this._priceSource, value, "PriceSource");
                }
            }
        }

        [Column(Storage = "_resourceDescription")]
        public string ResourceDescription
        {
            get { return this._resourceDescription; }
            set
            {
                if (this._resourceDescription != value)
                {
                    this.SetProperty(ref this._resourceDescription, value, "ResourceDescription");
                }
            }
        }

        [Column(Storage = "_resourceId")]
        public string ResourceId
        {
            get { return this._resourceId; }
            set
            {
                if (this._resourceId != value)
                {
                    this.SetProperty(ref this._resourceId, value, "ResourceId");
                }
            }
        }

        [Column(Storage = "_resourceSeq")]
        public long? ResourceSeq
        {
            get { return this._resourceSeq; }
            set
            {
                if (this._resourceSeq != value)
                {
                    this.SetProperty(ref this._resourceSeq, value, "ResourceSeq");
                }
            }
        }

        [Column(Storage = "_salesPrice")]
        public double? SalesPrice
        {
            get { return this._salesPrice; }
            set
            {
                if (this._salesPrice != value)
                {
                    this.SetProperty(ref this._salesPrice, value, "SalesPrice");
                }
            }
        }

        [Column(Storage = "_taskTempResourceSeq")]
        public long TaskTempResourceSeq
        {
            get { return this._taskTempResourceSeq; }
            set
            {
                // This key column has no Mandatory flag, yet it can never be null. An unassigned
                // row carries 0, and assigning 0 to it makes no SetProperty call.
                if (this._taskTempResourceSeq != value)
                {
                    this.SetProperty(ref this._taskTempResourceSeq, value, "TaskTempResourceSeq");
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
                    // Ordinal string comparison applies, so template IDs that differ only in case
                    // count as a change and as different keys.
                    this.SetProperty(ref this._taskTemplateId, value, "TaskTemplateId");
                }
            }
        }

        /// <summary>
        /// TaskTemplateRev is a mandatory string, so revisions "1" and "01" are different key
        /// values.
        /// </summary>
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

        /// <summary>
        /// TeamId and TeamContract sit outside the key, so two rows differing only in team share a
        /// key.
        /// </summary>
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

        [Column(Storage = "_workListNo")]
        public long WorkListNo
        {
            get { return this._workListNo; }
            set
            {
                // Same pattern as the other long key part: a value equal to the stored one,
                // including the initial 0, is dropped before SetProperty.
                if (this._workListNo != value)
                {
                    this.SetProperty(ref this._workListNo, value, "WorkListNo");
                }
            }
        }

        #endregion
    }
}
