/*
 * Enumerates two main actions for tree nodes, open and pin, fixed at 0 and 1.
 */
namespace WelriVio.Services.Parameters
{
    public enum TreeStructureMainAction
    {
        OpenNode = 0,
        PinNode = 1
    }
}
