/*
 * Four grouping choices, valued 0 to 3 by declaration order, so reordering changes their integer
 * values.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Utility
{
  public enum GroupingType
  {
    Timeline_Priority,
    Timeline_WorkOrderType,
    WorkOrderType_Priority,
    Resource
  }
}
