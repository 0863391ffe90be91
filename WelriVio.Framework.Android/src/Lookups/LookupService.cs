/*
 * Opens the lookup dialog through the platform DialogService and turns its outcome into a typed
 * LookupResult, either cancelled or read from the dialog's list data.
 */
using System.Threading.Tasks;
using WelriVio.UI.Dialogs;
using WelriVio.UI.Services;

namespace WelriVio.Framework.UI.Lookups
{
	public sealed class LookupService : ILookupService
	{
		private readonly DialogService _dialogService;

		public LookupService(IDialogService dialogService)
		{
			// Requires the concrete DialogService, so any other IDialogService implementation
			// fails at construction.
			_dialogService = dialogService as DialogService;
			if (_dialogService == null)
			{
				throw new System.InvalidOperationException($"There must be an instance of {nameof(DialogService)} registered to open lookup.");
			}
		}

		public async Task<LookupResult<T>> OpenLookup<T>(LookupRequest<T> request)
		{
			LookupDialog lookupDialog = null;
			// The configure callback hands the request to the dialog and keeps the instance, so
			// its state can be read once the await completes.
			await _dialogService.ShowDialogForResult<LookupItem, LookupDialog>("lookupDialog", dialog =>
			{
				dialog.Request = request;
				lookupDialog = dialog;
			}, false);

			return lookupDialog.Cancelled ? LookupResult<T>.CreateCanceled() : lookupDialog.ListData.GetResult<T>();
		}
	}
}
