/*
 * Shows an AlertDialog with a single-line text box and returns the trimmed text the user confirms,
 * or null if they cancel or close it. A TaskCompletionSource joins the OK button, the Cancel
 * button, the keyboard Done action and dismissal. TrySetResult lets only the first of these set
 * the result.
 */
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.UI.Dialogs
{
	public static class Dialogs
	{
		public static async Task<string> GetTextInputAsync(Context context, string title, string message, string initialText)
		{
			TaskCompletionSource<string> result = new TaskCompletionSource<string>();

			// Build the dialog box
			AlertDialog.Builder b = new AlertDialog.Builder(context);
			b.SetTitle(title);
			if (!string.IsNullOrEmpty(message))
			{
				b.SetMessage(message.FormatMessage());
			}

			// Set up the input
			EditText input = new EditText(context) { Text = initialText };
			input.SetRawInputType(InputTypes.ClassText);
			input.SetSingleLine(true);
			input.ImeOptions = ImeAction.Done;
			b.SetView(input);

			b.SetPositiveButton(Strings.Ok, (s, e) =>
			{
				string text = input.Text.Trim();
				// Empty or whitespace-only input sets no result here. The dialog then closes
				// itself after the button click and fires DismissEvent, which returns null.
				if (!string.IsNullOrEmpty(text))
				{
					result.TrySetResult(text);
					((AlertDialog)s).Cancel();
				}
			});
			b.SetNegativeButton(Strings.Cancel, (s, e) =>
			{
				result.TrySetResult(null);
				((AlertDialog)s).Cancel();
			});

			AlertDialog dlg = b.Show();
			dlg.DismissEvent += (s, e) =>
			{
				if (!result.Task.IsCompleted)
				{
					result.TrySetResult(null);
				}
			};
			input.EditorAction += (s, e) =>
			{
				if (e.ActionId == ImeAction.Done)
				{
					string text = input.Text.Trim();
					// Done with blank text does nothing, so the dialog stays open.
					if (!string.IsNullOrEmpty(text))
					{
						result.TrySetResult(text);
						e.Handled = true;
						dlg.Cancel();
					}
				}
			};

			// The soft keyboard will not pop up on the EditText without a small delay: it will get the focus,
			// but the keyboard will not be shown.
			await Task.Delay(80);
			input.RequestFocus();
			// Places the cursor after the initial text.
			input.SetSelection(input.Text.Length);
			InputMethodManager imm = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
			imm.ShowSoftInput(input, ShowFlags.Implicit);

			return await result.Task;
		}
	}
}
