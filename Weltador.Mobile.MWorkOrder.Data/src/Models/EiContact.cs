/*
 * Bundles, as plain settable properties, the task data, work task, customer, task address,
 * customer info addresses, service contract and task row that are looked up together; it holds no
 * logic.
 */
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class EiContact
    {
        public TaskData TaskData { get; set; }
        public WorkTask WorkTask { get; set; }
        public CustomerRow Customer { get; set; }
        public JtTaskAddressRow JtTaskAddress { get; set; }
        public IEnumerable<CustomerInfoAddressRow> CustomerInfoAddresses { get; set; }
        public ScServiceContractRow ServiceContract { get; set; }
        public JtTaskRow JtTask { get; set; }
    }
}
