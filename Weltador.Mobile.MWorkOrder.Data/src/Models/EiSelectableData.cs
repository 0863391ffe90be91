using WelriVio.UI.Observables;
using System.Collections.Generic;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    /// <summary>
    /// Task data
    /// </summary>
    public class EiSelectableData
    {
        /// <summary>
        /// Error Class
        /// </summary>
        public IEnumerable<SelectableItem<string>> ErrorClasses { get; set; }

        /// <summary>
        /// Maintenance Type
        /// </summary>
        public IEnumerable<SelectableItem<string>> Types { get; set; }

        /// <summary>
        /// Maintenance Cause
        /// </summary>
        public IEnumerable<SelectableItem<string>> Causes { get; set; }

        /// <summary>
        /// Maintenance Action
        /// </summary>
        public IEnumerable<SelectableItem<string>> PerformedActions { get; set; }

        /// <summary>
        /// Work Type
        /// </summary>
        public IEnumerable<SelectableItem<string>> WorkTypes { get; set; }

        /// <summary>
        /// Priority
        /// </summary>
        public IEnumerable<SelectableItem<string>> Priorities { get; set; }

        /// <summary>
        /// Maintenance Method
        /// </summary>
        public IEnumerable<SelectableItem<string>> Discoveries { get; set; }

        /// <summary>
        /// Maintenance Symptom
        /// </summary>
        public IEnumerable<SelectableItem<string>> Symptoms { get; set; }

        /// <summary>
        /// Measurement Item Class
        /// </summary>
        public IEnumerable<SelectableItem<string>> ItemClasses { get; set; }
        /// <summary>
        /// Fault type options.
        /// </summary>
        public IEnumerable<SelectableItem<string>> FaultType { get; set; }
        /// <summary>
        /// Incompletion cause options.
        /// </summary>
        public IEnumerable<SelectableItem<string>> IncompletionCause { get; set; }
        /// <summary>
        /// Options for the cause of cancelling a task.
        /// </summary>
        public IEnumerable<SelectableItem<string>> CancelTaskCauses { get; set; }
    }
}
