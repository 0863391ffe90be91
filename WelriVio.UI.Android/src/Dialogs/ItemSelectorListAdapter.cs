/*
 * Array adapter that shows each object's ToString text in the platform's single-line list row,
 * keeping its own copy of the array for lookup by position.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace WelriVio.UI.Dialogs
{
    class ItemSelectorListAdapter : ArrayAdapter<object>
    {
        private List<object> _items = new List<object>();

        public ItemSelectorListAdapter(Context context, object[] objects)
            : base(context, Android.Resource.Layout.SimpleListItem1, objects)
        {
            for (int i = 0; i < objects.Length; i++)
            {
                _items.Add(objects[i]);
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new row is inflated on every call and convertView is not reused; the text comes
            // from the constructor's copy.
            View view = ((LayoutInflater)Context.GetSystemService(Context.LayoutInflaterService)).Inflate(Android.Resource.Layout.SimpleListItem1, parent, false);
            var text1 = (TextView)view.FindViewById(Android.Resource.Id.Text1);
            text1.Text = _items[position].ToString();
            return view;
        }
    }
}
