/*
 * Describes a selected technical data attribute: its class, spec number, description, approval
 * flag and the Type of the selection, all settable after construction.
 */
using Weltador.Mobile.MWorkOrder.Data.Models;
using System;

namespace Weltador.Mobile.MWorkOrder.Events.Events
{
    public class TechnicalDataSelectionChangedEventArgs : EventArgs
    {
        public String Attribute { get; set; }

        public String TechnicalClass { get; set; }

        public double TechnicalSpecNumber { get; set; }

        public Type SelectionType { get; set; }

        public string Description { get; set; }

        public bool Approved { get; set; }

        /// <summary>
        /// The parameter order differs from the property order: the Type comes first and maps to
        /// SelectionType.
        /// </summary>
        public TechnicalDataSelectionChangedEventArgs(Type type, String attrib, String className, Double specNo, String description, Boolean approved)
        {
            this.Attribute = attrib;
            this.TechnicalClass = className;
            this.TechnicalSpecNumber = specNo;
            this.SelectionType = type;
            this.Description = description;
            this.Approved = approved;
        }
    }

}
