namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// The statuses of a work task whose viewing rights decide the object's work order actions.
    /// </summary>
    public enum PMAction
    {
        Authorized,
        Invoiced,
        LockedForInvoicing,
        Created,
        Released,
        Planned,
        Started
    }
}
