/*
 * Holds spare-part catalog and price data for one line of a task template revision, with cost,
 * discount and sales price as nullable doubles. Contract, TaskTemplateId, TaskTemplateRev,
 * TaskTemplateSpareSeq and WorkListNo form the unique index. The three strings are marked
 * mandatory, and the two longs are non-nullable, so they are never null and start at 0. Each
 * property hands a differing value, with its name, to the inherited SetProperty, so equal
 * assignments make no call.
 */
namespace Weltador.Mobile.MWorkOrder.Data
{
    using System;
    using Weltador.Mobile.MWorkOrder.Localisation;
    using WelriVio.Data;

    /// <summary>
    /// The column list is joined from two literals, which is still a constant. The trailing space
    /// in the first literal separates TaskTemplateRev from TaskTemplateSpareSeq after joining.
    /// </summary>
    [Table]
    [Index(Name = "ix_task_temp_spare_site_info", Columns = "Contract, TaskTemplateId, TaskTemplateRev, "
                                                            + "TaskTemplateSpareSeq, WorkListNo", Unique = true)]
    public class TaskTempSpareSiteInfoRow : RowBase
    {
        private string _catalogNo;

        private string _catalogNoContract;

        private string _conditionCode;

        private string _contract;

        /// <summary>
        /// Cost, Discount and SalesPrice are stored independently; nothing in this row derives one
        /// from another.
        /// </summary>
        private double? _cost;

        private double? _discount;

        private string _partNo;

        private string _priceSource;

        private double? _salesPrice;

        /// <summary>
        /// SpareContract is separate from the key's Contract column and may hold a different value
        /// or null.
        /// </summary>
        private string _spareContract;

        private string _taskTemplateId;

        private string _taskTemplateRev;

        private long _taskTemplateSpareSeq;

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

        [Column(Storage = "_conditionCode")]
        public string ConditionCode
        {
            get { return this._conditionCode; }
            set
            {
                if (this._conditionCode != value)
                {
                    this.SetProperty(ref this._conditionCode, value, "ConditionCode");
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

        [Column(Storage = "_cost")]
        public double? Cost
        {
            get { return this._cost; }
            set
            {
                // A null Cost and a Cost of 0.0 differ, so moving between them always reaches
                // SetProperty, and so does assigning NaN over NaN.
                if (this._cost != value)
                {
                    this.SetProperty(ref this._cost, value, "Cost");
                }
            }
        }

        [Column(Storage = "_discount")]
        public double? Discount
        {
            get { return this._discount; }
            set
            {
                // Discount follows the same nullable-double rules, so null, 0.0 and NaN each pass
                // or fail the check as they do for Cost.
                if (this._discount != value)
                {
                    this.SetProperty(ref this._discount, value, "Discount");
                }
            }
        }

        /// <summary>
        /// PartNo and CatalogNo are both optional strings and are not part of the key.
        /// </summary>
        [Column(Storage = "_partNo")]
        public string PartNo
        {
            get { return this._partNo; }
            set
            {
                if (this._partNo != value)
                {
                    this.SetProperty(ref this._partNo, value, "PartNo");
                }
            }
        }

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

        [Column(Storage = "_spareContract")]
        public string SpareContract
        {
            get { return this._spareContract; }
            set
            {
                if (this._spareContract != value)
                {
                    this.SetProperty(ref this._spareContract, value, "SpareContract");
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

        /// <summary>
        /// TaskTemplateRev is a mandatory string key part, so "A" and "a" are different revisions.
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

        /// <summary>
        /// TaskTemplateSpareSeq carries no Mandatory flag, yet as a plain long it is never null and
        /// defaults to 0.
        /// </summary>
        [Column(Storage = "_taskTemplateSpareSeq")]
        public long TaskTemplateSpareSeq
        {
            get { return this._taskTemplateSpareSeq; }
            set
            {
                if (this._taskTemplateSpareSeq != value)
                {
                    // Assigning the stored sequence again, including the initial 0, is dropped
                    // before SetProperty.
                    this.SetProperty(ref this._taskTemplateSpareSeq, value, "TaskTemplateSpareSeq");
                }
            }
        }

        /// <summary>
        /// WorkListNo is the last column of the unique index. Two spare lines with equal other key
        /// parts need different WorkListNo or TaskTemplateSpareSeq values, for example 1 and 2, to
        /// stay distinct.
        /// </summary>
        [Column(Storage = "_workListNo")]
        public long WorkListNo
        {
            get { return this._workListNo; }
            set
            {
                // Like every setter in the file, this one forwards only a value that differs from
                // the field.
                if (this._workListNo != value)
                {
                    this.SetProperty(ref this._workListNo, value, "WorkListNo");
                }
            }
        }

        #endregion
    }
}
