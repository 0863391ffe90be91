/*
 * Three item kinds; None is 0, so an unset value reads None.
 */
using System;

namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum FormItemType
    {
        None,
        WorkOrder,
        Object
    }
}
