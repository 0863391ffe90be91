/*
 * Lists the Text of each menu item in a plain ListView. The items come from the parent
 * UmaMenuFragment, else from the hosting UmaMenuActivity, else an empty list, and a tap runs the
 * tapped item's OnSelected with no platform item.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// The list of a menu screen's items (UmaMenuActivity or UmaMenuFragment); tapping one runs its
    /// OnSelected.
    /// </summary>
    public class MenuListFragment : UmaFragment
    {
        private IList<MenuItem> Items => (ParentFragment as UmaMenuFragment)?.Items ?? (base.Activity as UmaMenuActivity)?.Items ?? (IList<MenuItem>)new List<MenuItem>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The list is read once, so the click handler indexes the same items whose texts the
            // adapter shows.
            var items = Items;
            var listView = new ListView(Context);
            listView.Adapter = new ArrayAdapter<string>(Context, Android.Resource.Layout.SimpleListItem1, items.Select(i => i.Text).ToList());
            listView.ItemClick += (sender, args) =>
            {
                var menuItem = items[args.Position];
                // There is no platform menu item here, so null is passed as the second argument.
                menuItem.OnSelected?.Invoke(menuItem, null);
            };
            return listView;
        }
    }
}
