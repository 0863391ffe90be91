/*
 * Runs either an assistant page or a dynamic assistant page as a modal, asynchronously yielding an
 * execute result for each.
 */
using WelriVio.AppData.Execution;
using System.Threading.Tasks;
using WelriVio.Framework.UI.DynamicAssistants;

namespace WelriVio.Framework.UI.Assistants
{
    public interface IAssistantDialogService
    {
        Task<ExecuteResult> RunAsModalAsync(AssistantPage assistant);
        Task<ExecuteResult> RunAsModalAsync(DynamicAssistantPage dynamicAssistant);
    }
}
