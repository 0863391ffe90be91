/*
 * Treats a null FndBoolean as false, so only an explicit True counts.
 */
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    public static class Extensions
    {
        public static bool IsTrue(this FndBoolean? value)
        {
            return value.HasValue && (value.Value == FndBoolean.True);
        }
    }
}
