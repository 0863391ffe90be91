/*
 * Lists the commands an assistant accepts and the async contract that executes one, returning a
 * boolean.
 */
using System.Threading.Tasks;

namespace WelriVio.Framework.UI.Assistants
{
    public enum AssistantCommand
    {
        Previous,
        Next,
        Finish,
        Cancel,
        Restart,
    }

    public interface IAssistantRunner
    {
        Task<bool> ExecuteAsync(AssistantCommand command);
    }
}
