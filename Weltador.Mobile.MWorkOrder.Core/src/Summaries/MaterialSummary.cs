/*
 * Combines a material requisition line with its inventory part, condition code and location rows
 * into one summary, and derives two display strings from them. The constructor stores the rows,
 * then builds IssuedCount from the issued and planned quantities and Info from the optional
 * maintenance requisition line. The Planned layout, which is also the default, shows planned
 * quantity and condition. The Reported layout shows serial number and IssuedCount. Both layouts
 * show Info beneath.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
	[Summary]
	public class MaterialSummary: SummaryBase<MaterialSummary>
	{
		/// <summary>
		/// Used as the layout names in the attributes on DefaultLayout and IssuedLayout.
		/// </summary>
		public const string PlannedLayoutName = "Planned";
		public const string ReportedLayoutName = "Reported";

		private MobileMaterialReqLineRow _material;

		[SummaryRowItem(IsPrimary = true)]
		public MobileMaterialReqLineRow Material
		{
			get { return _material; }
			set
			{
				if (_material != value)
				{
					_material = value;
					OnPropertyChanged(()=> Material);
				}
			}
		}

		private InventoryPartRow _syncPart;

		[SummaryRowItem]
		public InventoryPartRow SyncPart
		{
			get { return _syncPart; }
			set
			{
				if (_syncPart != value)
				{
					_syncPart = value;
					OnPropertyChanged(() => SyncPart);
				}
			}
		}

		private ConditionCodeRow _conditionCode;

		[SummaryRowItem]
		public ConditionCodeRow ConditionCode
		{
			get { return _conditionCode; }
			set
			{
				if (_conditionCode != value)
				{
					_conditionCode = value;
					OnPropertyChanged(() => ConditionCode);
				}
			}
		}

		private MobileMaterialLocationRow _materialLocation;

		[SummaryRowItem]
		public MobileMaterialLocationRow MaterialLocation
		{
			get { return _materialLocation; }
			set
			{
				if (_materialLocation != value)
				{
					_materialLocation = value;
					OnPropertyChanged(() => MaterialLocation);
				}
			}
		}

        /// <summary>
        /// Starts empty rather than null, and stays empty when Material is null or either quantity
        /// is missing.
        /// </summary>
        private string _issuedCount =String.Empty;

	    [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "IssuedCount")]
		public string IssuedCount
		{
			get { return _issuedCount; }
			set
			{
				if (_issuedCount != value)
				{
					_issuedCount = value;
					OnPropertyChanged(()=> IssuedCount);
				}
			}
		}

        private string _info = string.Empty;

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Info")]
        public string Info
        {
            get { return _info; }
            set
            {
                if (_info != value)
                {
                    _info = value;
                    OnPropertyChanged(() => Info);
                }
            }
        }

		public MaterialSummary(MobileMaterialReqLineRow material, InventoryPartRow syncPart, ConditionCodeRow conditionCode, MobileMaterialLocationRow materialLocation, MaintMaterialReqLineRow maintMaterial=null)
		{
            Material = material;
		    SyncPart = syncPart;
            ConditionCode = conditionCode;
		    MaterialLocation = materialLocation;

            // Without a requisition line nothing is derived, so IssuedCount and Info keep their
            // empty defaults even when maintMaterial is given.
            if (Material == null)
                return;

            // When both quantities are present and equal, only the planned figure is shown: 5
            // issued of 5 gives "5". Unequal quantities give "2 / 5" for 2 of 5, with no-break
            // spaces around the slash so the pair does not wrap. The numbers are formatted in the
            // current culture.
            if (Material.QtyIssued != null && Material.PlanQty != null && Material.QtyIssued == Material.PlanQty)
                IssuedCount = Material.PlanQty.ToString();
		    else if( Material.QtyIssued != null && Material.PlanQty != null)
                IssuedCount = string.Format(CultureInfo.CurrentCulture, "{0}\u00A0/\u00A0{1}",Material.QtyIssued,Material.PlanQty);

			if(maintMaterial != null)
		    {
		        var infoMessage = new StringBuilder();

				// A null PickList counts as 0, so only a nonzero value adds the pick-list note.
				if (maintMaterial.PickList.GetValueOrDefault() !=0)
                    infoMessage.Append(Localisation.Properties.Resources.ConnectedToPickList);
                if(maintMaterial.RequisitionNo != null && maintMaterial.QtyAssigned == 0)
		        {
                    // A line break is added only between two notes, so a single note has no
                    // trailing newline.
                    if(infoMessage.Length>0)
						infoMessage.AppendLine();

                    infoMessage.Append(Localisation.Properties.Resources.ConnectedToPurchaseRequest);
		        }
                // When neither condition holds, Info is set to the empty string.
                Info = infoMessage.ToString();
		    }
		}

        /// <summary>
        /// Registered both as the unnamed default and under PlannedLayoutName.
        /// </summary>
        [SummaryLayout]
        [SummaryLayout(Name = MaterialSummary.PlannedLayoutName)]
		public static void DefaultLayout(ISummaryLayoutBuilder builder)
		{
		    builder.AddRow(Path<string>(x => x.SyncPart.PartDesc), Path<string>(x => x.Material.PartNo));
            builder.AddRow(Path<string>(x => x.ConditionCode.Description), Path<double?>(x => x.Material.PlanQty));
            builder.AddRow(Path<string>(x => x.Info));
            builder.SetMaxLines(Path<string>(x => x.Info), 0);
		}

		[SummaryLayout(Name=MaterialSummary.ReportedLayoutName)]
		public static void IssuedLayout(ISummaryLayoutBuilder builder)
		{
            builder.AddRow(Path<string>(x => x.SyncPart.PartDesc), Path<string>(x => x.Material.PartNo));
            builder.AddRow(Path<string>(x => x.Material.SerialNo), Path<string>(x => x.IssuedCount));
            builder.AddRow(Path<string>(x => x.Info));
            builder.SetMaxLines(Path<string>(x => x.Info), 0);
		}
	}
}
