// Stand-in for Microsoft.Xaml.Interactivity.IAction (XAML Behaviors SDK, not served): what a trigger runs.
namespace Microsoft.Xaml.Interactivity
{
    public interface IAction
    {
        object Execute(object sender, object parameter);
    }
}
