/*
 * Exposes the application's parameter set through one read-only property.
 */
using WelriVio.Utility;

namespace WelriVio.Services.Parameters
{
    public interface IAppParameters
    {
        IParameters Parameters { get; }
    }
}
