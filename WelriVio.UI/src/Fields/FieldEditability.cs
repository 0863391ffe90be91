/*
 * Flags: Inserting 1 and Updating 2 combine into InsertingOrUpdating 3, and Never is 0.
 */
namespace WelriVio.UI.Fields
{
    using System;

    [Flags]
    public enum FieldEditability
    {
        Never = 0,
        Inserting = 1,
        Updating = 2,
        InsertingOrUpdating = Inserting | Updating,
    }
}
