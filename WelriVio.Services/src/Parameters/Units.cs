/*
 * Map setting enums for distance units and element provider, with explicit numeric values.
 */
namespace WelriVio.Services.Parameters
{
    public enum MapUnits
    {
        Kilometres = 0,
        Miles = 1
    }

    public enum MapElementProvider
    {
        Disabled = 0,
        Esri = 1,
        Here = 2
    }
}
