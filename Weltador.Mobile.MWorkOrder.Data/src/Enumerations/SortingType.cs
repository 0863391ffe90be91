/*
 * Six sort keys; DueDate is 0 and so the default.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum SortingType
    {
        DueDate,
        WoNumber,
        Object,
        Priority,
        WorkType,
        START_DATE_REVERT
    }
}
