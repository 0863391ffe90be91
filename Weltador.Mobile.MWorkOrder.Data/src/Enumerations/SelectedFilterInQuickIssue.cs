/*
 * Five filters, None 0 to CWInventoryTracked 4; AllParts and ProjectParts reuse the values 1 and
 * 2.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum SelectedFilterInQuickIssue
    {
        None,
        AllPartsFilter,
        ProjectPartsFilter,
        BothInventoriesTracked,
        CWInventoryTracked,
        AllParts = AllPartsFilter,
        ProjectParts = ProjectPartsFilter
    }
}
