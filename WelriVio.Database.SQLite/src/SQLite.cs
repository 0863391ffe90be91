/*
 * Static holder whose Initialize method has an empty body.
 */
using WelriVio.Utility;

namespace WelriVio.Database.SQLite
{
public static class SQLite
{
    public static void Initialize()
    {
    }
}

}
