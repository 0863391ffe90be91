using Android.Views;

namespace WelriVio.Framework.UI.DynamicAssistants
{
	/// <summary>
	/// Event arguments object used for long click event on dynamic assistant cards.
	/// </summary>
	public class DynamicAssistantLongClickEventArgs : View.LongClickEventArgs
	{
		/// <summary>
		/// Gets the step object of the event.
		/// </summary>
		public DynamicAssistantStep Step { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DynamicAssistantLongClickEventArgs"/> class.
		/// </summary>
		/// <param name="step">The step.</param>
		public DynamicAssistantLongClickEventArgs(DynamicAssistantStep step) : base(true)
		{
			// The base is given true, so the long click is reported as handled and no normal click
			// follows it.
			Step = step;
		}
	}
}
