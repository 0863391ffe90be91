using System.Collections.Generic;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Data {
	/// <summary>
	/// The stored procedures the app runs through Database.ExecuteProcedure. The local database
	/// keeps none, so each is the query it stands for.
	/// </summary>
	public partial class AppsDataContext {

		/// <summary>
		/// The number of work orders (execution instances) assigned to each resource.
		/// </summary>
		public IEnumerable<WorkOrderCountByAssignedContractService> GetWoCountsForAssignedContractServices() {
			return JtExecutionInstances.ToArray().Where(x => x.ResourceId != null).GroupBy(x => x.ResourceId)
				.Select(x => new WorkOrderCountByAssignedContractService { ResourceId = x.Key, WoCount = x.Count() }).ToArray();
		}

		/// <summary>
		/// The measurements of the objects on the device, or of the object given, with their object.
		/// </summary>
		public IEnumerable<ObjectMeasurement> GetObjectMeasurements(string contract = null, string mchCode = null) {
			return (from mom in MobileObjectMeasurements.ToArray()
					join eo in EquipmentObjects.ToArray() on new { mom.Contract, mom.MchCode } equals new { eo.Contract, eo.MchCode }
					where (contract == null || eo.Contract == contract) && (mchCode == null || eo.MchCode == mchCode)
					select new ObjectMeasurement(mom, eo)).ToArray();
		}
	}
}
