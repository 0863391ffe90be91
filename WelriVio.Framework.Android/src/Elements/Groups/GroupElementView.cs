/*
 * Shows a group element by handing its form to the inherited form layout.
 */
using Android.Content;
using WelriVio.UI.Forms;

namespace WelriVio.Framework.UI.Elements.Groups
{
	public class GroupElementView : FormLayout
	{
		public GroupElementView(Context context, GroupElement groupElement) : base(context)
		{
			Form = groupElement.Form;
		}
	}
}
