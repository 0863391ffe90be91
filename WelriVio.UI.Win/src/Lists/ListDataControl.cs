/*
 * Templated list control that takes its default style from its own type.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Lists
{
	public sealed class ListDataControl : ListDataControlBase
	{
        public ListDataControl()
		{
            this.DefaultStyleKey = typeof(ListDataControl);
		}
	}
}
