/*
 * Declares priority lookups: MapCategory turns a priority id into a PriorityCategory, High and Low
 * expose id lists, and Refresh is separate from these reads.
 */
using System.Collections.Generic;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;

namespace Weltador.Mobile.MWorkOrder.Data.Models
{
  public interface IPriorities
  {
    void Refresh();

    PriorityCategory MapCategory(string priorityId);
    IEnumerable<string> High { get; }
    IEnumerable<string> Low { get; }
  }
}
