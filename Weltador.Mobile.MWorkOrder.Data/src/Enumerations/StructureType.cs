/*
 * Sixteen structure kinds numbered Function 0 through TerminalStructure 15 in declaration order;
 * adding members only at the end keeps existing values.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Enumerations
{
    public enum StructureType
    {
        Function,
        Location,
        From,
        To,
        Process,
        Pipe_System,
        Electrical,
        CircuitStructure,
        CompleteStructure,
        ConnectionStructure,
        Equipment,
        Internal,
        LocationStructure,
        NetworkStructure,
        PartOfStructure,
        TerminalStructure
    };
}
