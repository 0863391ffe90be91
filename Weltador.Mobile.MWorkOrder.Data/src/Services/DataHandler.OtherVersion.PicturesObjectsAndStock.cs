/*
 * Runs read-only lookups against the offline AppsDataContext. Each query is passed as a delegate
 * to OfflineContext, which supplies the context and returns whatever the delegate returns. The
 * areas covered are task pictures, equipment objects with their technical specifications, part
 * stock and in-transit quantities, feature flags, task-step completion, documents, available
 * inventory parts and work order heads. The methods share no state apart from the context and
 * Provider, and ResetConnection resets that Provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Microsoft.Practices.Unity;

using WelriVio.Utility;
using WelriVio.Data;
using WelriVio.UI;

using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.Services.AccessLayer;
using Weltador.Mobile.MWorkOrder.Data.Utility;

namespace Weltador.Mobile.MWorkOrder.Data.Services
{
	public partial class DataHandler : WelriVio.Framework.Data.DataAccessor<AppsDataContext>, IDataHandler
	{
		#region Worktask

		/// <summary>
		/// Builds one WoPicture per picture and step pair. A picture with a step sequence is added
		/// once for each step row of this task that has the same step sequence, so it is left out
		/// entirely if no step matches.
		/// </summary>
		public List<WoPicture> GetWorkTaskPictures(long taskSeq)
		{
			return this.OfflineContext(delegate (AppsDataContext ctx)
				{
					List<WoPicture> pictures = new List<WoPicture>();
					JtTaskStepRow[] steps = ctx.JtTaskSteps.Where(x => x.TaskSeq == taskSeq).ToArray();

					// A SurveyAnswerId of null or 0 both mean the picture has no survey answer;
					// pictures with any other value are excluded.
					var fetchedMwoPictures = ctx.MobileWorkOrderPictures.Where(x => x.TaskSeq == taskSeq && (x.SurveyAnswerId == null || x.SurveyAnswerId == 0));
					foreach (MobileWorkOrderPictureRow mwoPicture in fetchedMwoPictures)
					{
						if (mwoPicture.TaskStepSeq != null)
						{
							pictures.AddRange(steps.Where(x => x.TaskStepSeq == mwoPicture.TaskStepSeq).Select(i => new WoPicture(){ Picture = mwoPicture, TaskStep = i}));
						}
						else
						{
							pictures.Add(new WoPicture() { Picture = mwoPicture });
						}
					}

					return pictures;
				});	
		}

		#endregion Worktask

		#region Equipment

		/// <summary>
		/// Looks up the object through the context overload of GetObject. It then matches type
		/// designations by the equipment type and follows each designation's KeyRef to technical
		/// object references. Alphanumeric and numeric spec rows for each reference's spec number
		/// are appended, each paired with the first standard attribute row of the same attribute
		/// name, or with null if there is none.
		/// </summary>
		public Obj GetObject(string contract, string objectNumber)
		{
			return this.OfflineContext(ctx =>
				{
					// An object without an equipment row is returned as null before the spec
					// fields are attached.
					Obj obj = this.GetObject(ctx, contract, objectNumber);
					if (obj == null || obj.EquipmentObject == null)
					{
						return null;
					}

					obj.TypeDesignationFields = new TypeDesignation() {
						TypeDesignations = ctx.TypeDesignations.Where(x => x.Type == obj.EquipmentObject.Type).ToArray()
					};

					foreach (var techObjRef in obj.TypeDesignationFields.TypeDesignations.SelectMany(typedes => ctx.TechnicalObjectReferences.Where(x => x.KeyRef == typedes.KeyRef)))
					{
						foreach (var techSpecAlphanumeric in ctx.TechnicalSpecAlphanums.Where(x => x.TechnicalSpecNo == techObjRef.TechnicalSpecNo))
						{
							var alphanumeric = new TechnicalSpecAlphnumeric() {
								TechnicalSpecAlphanumRow = techSpecAlphanumeric,
								TechnicalAttribStd = ctx.TechnicalAttribStds.FirstOrDefault(x => x.Attribute == techSpecAlphanumeric.Attribute)
							};
							
							obj.TypeDesignationFields.TechnicalSpecAlphanums = obj.TypeDesignationFields.TechnicalSpecAlphanums.Append(alphanumeric);
						}

						foreach (var techSpecNumeric in ctx.TechnicalSpecNumerics.Where(x => x.TechnicalSpecNo == techObjRef.TechnicalSpecNo))
						{
							var numeric = new TechnicalSpecNumeric() {
								TechnicalSpecNumericRow = techSpecNumeric,
								TechnicalAttribStd = ctx.TechnicalAttribStds.FirstOrDefault(x => x.Attribute == techSpecNumeric.Attribute)
							};
							
							obj.TypeDesignationFields.TechnicalSpecNumerics = obj.TypeDesignationFields.TechnicalSpecNumerics.Append(numeric);
						}
					}
					if (obj.EquipmentObject != null)
					{
						return obj;
					}

					return null;
				});
		}

		#endregion Equipment

		#region Inventory

		/// <summary>
		/// Returns null when the contract has no inventory part with this number.
		/// </summary>
		public Stock GetPartQuantity(string contract, string partNumber)
		{
			return this.OfflineContext(ctx =>
				{
					Stock stock = new Stock() {
						MobileSyncPart = ctx.InventoryParts.FirstOrDefault(x => x.Contract == contract && x.PartNo == partNumber)
					};

					if (stock.MobileSyncPart == null)
					{
						return null;
					}

					// Only locations with stock left after reservations are kept; for example, 5
					// on hand with 5 reserved gives 0, so that location is dropped.
					stock.MobileMaterialLocations = ctx.MobileMaterialLocations.Where(x => x.Contract == contract && x.PartNo == partNumber).Where(x => x.QtyOnhand - x.QtyReserved > 0).ToArray();

					return stock;
				});
		}

		/// <summary>
		/// A null or empty contract returns positive in-transit rows for every site. A named
		/// contract that is not among the user's allowed sites leaves InventoriesInTransit
		/// untouched.
		/// </summary>
		public InventoryTransit GetPartInTransit(string contract = null)
		{
			return this.OfflineContext(ctx =>
				{
					InventoryTransit inventoryTransit = new InventoryTransit();

					if (!string.IsNullOrEmpty(contract))
					{
						MobileUserAllowedSiteRow site = ctx.MobileUserAllowedSites.Where(x => x.Contract == contract).FirstOrDefault();
						if (site != null)
						{
							inventoryTransit.InventoriesInTransit = ctx.InventoryInTransits.Where(x => x.Contract == contract).Where(x => x.QtyInTransit > 0).ToArray();
						}
					}
					else
					{
						inventoryTransit.InventoriesInTransit = ctx.InventoryInTransits.Where(x => x.QtyInTransit > 0).ToArray();
					}

					return inventoryTransit;
				});
		}

		#endregion Inventory

		#region Multi Function

		/// <summary>
		/// Features missing from AppFeatures are ignored, so the method returns true when no
		/// argument matches a row or when it is called with no arguments.
		/// </summary>
		public bool IsFeatureAvaialble(params AppFeatureType[] featureTypes)
		{
			return this.OfflineContext(ctx => {
				return ctx.AppFeatures.Where(x => featureTypes.Contains(x.FeatureName)).Select(x => x.Enabled).All(x => x == true);
			});
		}

		public IEnumerable<string> GetAvailableFeatures()
		{
			return this.OfflineContext(ctx => {
				return ctx.AppFeatures.Where(x => x.Enabled == true).Select(x => x.FeatureName.ToString());
			});
		}

		#endregion Multi Fuction

		/// <summary>
		/// Returns true as soon as any single step of the task is Done, not only when every step
		/// is.
		/// </summary>
		public bool IsTaskCompleted(long taskSeq)
		{
			return base.OfflineContext((AppsDataContext ctx) =>
				ctx.JtTaskSteps.Where(x => x.TaskSeq == taskSeq
					&& x.Objstate == JtTaskStepStates.Done)
				      .Count()) > 0;
		}

		public void ResetConnection()
		{
			this.Provider.Reset();
		}

		#region Documents

		public IEnumerable<MobileDocumentRevisionRow> GetDocuments(string keyRef)
		{
			return base.OfflineContext((AppsDataContext ctx) => {
				// AsEnumerable moves the substring filter into memory; a null keyRef makes
				// string.Contains throw.
				return from x in ctx.MobileDocumentRevisions.AsEnumerable()
				where x.F1KeyRef.Contains(keyRef)
				select x;
			});
		}
        #endregion Documents
		/// <summary>
		/// Returns parts that have positive stock in a MobileMaterialLocations row and also a
		/// non-zero available quantity summed over the matching entries in locations.
		/// </summary>
		public IEnumerable<InventoryPartRow> GetInventoryParts(params co<string, string, double?, double?>[] locations)
		{
			Func<InventoryPartRow, double?> fnGetPartQuantity = (InventoryPartRow sp) => {
				// Each matching entry adds its on-hand minus reserved quantity, floored at 0. For
				// example, entries (4, 1) and (2, 5) add 3 + 0 = 3. A total of 0 becomes null, so
				// that part is filtered out.
				var result = locations
				      .Where(x => x.Contract == sp.Contract && x.PartNo == sp.PartNo)
				      .Sum(x => Math.Max(0, x.QtyOnhand.GetValueOrDefault(0) - x.QtyReserved.GetValueOrDefault(0)));
				return result != 0 ? result : (double?)null;
			};

			return this.OfflineContext((AppsDataContext ctx) => {
				Predicate<InventoryPartRow> queryParts = _ => true;
				Table<MobileMaterialLocationRow> locationTable = ctx.MobileMaterialLocations;

				Predicate<InventoryPartRow> queryPartLocation = part => locationTable.Any(l => l.Contract == part.Contract && l.PartNo == part.PartNo && (l.QtyOnhand.GetValueOrDefault(0) - l.QtyReserved.GetValueOrDefault(0)) > 0);
				Predicate<InventoryPartRow> queryPartProperties = part => queryParts(part) && queryPartLocation(part);

				var tupleParts = ctx.InventoryParts.Where(x => queryPartProperties(x)).AsEnumerable()
				      .Select(sp => Tuple.Create(sp, fnGetPartQuantity(sp)))
				      .Where(x => x.Item2 != null);

				var aggregateParts = tupleParts
				      .Select(x => {
						InventoryPartRow part = x.Item1;
						// This sets a field on the row object itself, and the row is returned as
						// part of the result.
						part.FullyQualifiedPartNumber = part.PartNo;

						return part;
					});

					return aggregateParts.ToArray();
				});
		}

		public MobileWorkOrderHeadRow[] GetWorkOrdersForMwoNo(long? woNo)
		{
			return base.OfflineContext((AppsDataContext ctx) => ctx.MobileWorkOrderHeads.Where(x => x.MwoNo == woNo).ToArray<MobileWorkOrderHeadRow>());
		}
	}
}
