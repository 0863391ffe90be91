/*
 * Builds a hidden command field whose Name and Value both take the text, adds it to the form's
 * AllFields, and returns it to the caller.
 */
namespace WelriVio.UI.Forms
{
	using WelriVio.UI.Fields;

	public static class FormExtensions
	{
		public static CommandField AddCommandField<T>(this FormBuilder<T> fb, string id, string text, Command command)
		{
			var field = new CommandField
			{
				Id = id,
				Name = text,
				Value = text,
				Command = command,
				IsVisible = false
			};

			fb.Form.AllFields.Add(field);

			return field;
		}
	}
}
