/*
 * Six cost types, each carrying a one-letter string; Expenses carries "X" while External holds
 * "E", so the letter is not always the name's first.
 */
using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    public enum WorkOrderCostType
    {
        [ServerValue("P")]
        Personnel,
        [ServerValue("M")]
        Material,
        [ServerValue("E")]
        External,
        [ServerValue("X")]
        Expenses,
        [ServerValue("F")]
        FixedPrice,
        [ServerValue("T")]
        ToolEquipment
    }
}
