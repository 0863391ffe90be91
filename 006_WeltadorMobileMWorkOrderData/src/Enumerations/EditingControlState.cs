namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    /// <summary>
    /// Empty is 0 and is the default.
    /// </summary>
    public enum EditingControlState
    {
        Empty,
        Viewing,
        Editing,
        Add,
        Adding,
        Change,
        Changed,
        Create,
        CreateNew,
        CreateOrEdit,
        Details,
        DisplayExisting,
        Edit,
        EditExisting,
        Modified,
        New,
        Original,
        Update,
        View
    }
}
