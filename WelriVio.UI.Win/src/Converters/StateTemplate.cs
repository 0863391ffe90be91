/*
 * Pairs a state name with the DataTemplate to show for it.
 */
using Windows.UI.Xaml;

namespace WelriVio.UI.Converters
{
	public class StateTemplate
	{
		public string State { get; set; }
		public DataTemplate DataTemplate { get; set; }
	}
}
