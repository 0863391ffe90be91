using System.Threading.Tasks;
using Android.Content;
using WelriVio.AppData.Execution;
using WelriVio.Framework.UI.Assistants;
using WelriVio.UI.Controls;
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.DynamicAssistants
{
	/// <summary>
	/// Runs an assistant as a modal screen (DynamicAssistantDialogActivity) over the current one;
	/// the assistant's result comes back when it closes, Cancel when it was left otherwise.
	/// </summary>
	public class AssistantDialogService : IAssistantDialogService
	{
		private readonly IActivityService _activityService;

		public AssistantDialogService(IActivityService activityService)
		{
			_activityService = activityService;
		}

		public Task<ExecuteResult> RunAsModalAsync(AssistantPage assistant) => RunAsync(assistant);

		public Task<ExecuteResult> RunAsModalAsync(DynamicAssistantPage dynamicAssistant) => RunAsync(dynamicAssistant);

		private async Task<ExecuteResult> RunAsync(AssistantBase assistant)
		{
			var activity = (UmaActivity)_activityService.CurrentActivity;
			await activity.StartActivityForResultAsync(new Intent(activity, typeof(DynamicAssistantDialogActivity)), (object)assistant);
			return assistant.Result ?? ExecuteResult.Cancel;
		}
	}
}
