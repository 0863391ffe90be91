/*
 * Symbols a command can carry, with None as the zero default.
 */
namespace WelriVio.UI.Fields
{
    public enum CommandSymbol
    {
        None = 0,
        Find = 1,
        Map = 2,
        Url = 3,
        Email = 4,
        Phone = 5,
        Chevron = 6
    }

}
