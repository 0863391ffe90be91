/*
 * Declares a settable IsActive flag.
 */
namespace WelriVio.UI.Navigation
{
    public interface IActivable
    {
        bool IsActive { get; set; }
    }
}
