/*
 * Builds the rows for a list of command items. Each row is a vertical LinearLayout that holds a
 * TextView for the command's text and optional icon, with a thin View below it that acts as a
 * splitter. GetView reuses the layout passed in when it is one, then restyles every child on each
 * call, so a recycled row does not keep the previous item's colour, icon or splitter. Disabled
 * items are dimmed and reported as not enabled to the list. The non-generic class fixes the item
 * type to CommandItem.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Adapters
{
    public class CommandItemsAdapter : CommandItemsAdapter<CommandItem>
    {
        public CommandItemsAdapter(Context context, int resource, int textViewResourceId, IList<CommandItem> objects, int[] splitterIndexes = null)
            : base(context, resource, textViewResourceId, objects, splitterIndexes)
        {
        }
    }


    /// <summary>
    /// Adapter for commands
    /// </summary>
    public class CommandItemsAdapter<T> : ArrayAdapter<T> where T : CommandItem
    {
        /// <summary>
        /// Positions of the rows that show the splitter line. Null means no row shows it.
        /// </summary>
        int[] _splitterIndexes;

        public CommandItemsAdapter(Context context, int resource, int textViewResourceId, IList<T> objects, int[] splitterIndexes = null)
            : base(context, resource, textViewResourceId, objects)
        {
            _splitterIndexes = splitterIndexes;
        }

        /// <summary>
        /// The rest of this method reads child 0 as the TextView and child 1 as the splitter by
        /// index, so a reused convertView must have the child order built below.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            T commandItem = (T)GetItem(position);

            LinearLayout view = convertView as LinearLayout;
            if (view == null)
            {
                view = new LinearLayout(parent.Context);
                view.Orientation = Android.Widget.Orientation.Vertical;
                view.AddView(new TextView(parent.Context, null, Resource.Attribute.textAppearanceListItem));
                view.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

                view.AddView(new View(Context));
            }

            // Only a row with no content description gets the automation identifier, so a recycled
            // row that already has one keeps it.
            if (view.ContentDescription == null)
            {
                view.SetAutomationIdentifier(AutomationIdentifiers.CommandItem);
            }

            TextView textView = (TextView)view.GetChildAt(0);
            textView.SetPaddingDp(5, 8, 5, 8);
            textView.Ellipsize = TextUtils.TruncateAt.End;
            textView.SetSingleLine(false);
            textView.SetMaxLines(2);
            textView.TextDirection = TextDirection.Locale;
            textView.SetTextAppearance(Resource.Style.FieldStyle_OpenSansFont);
            // The size is given in raw pixels, so 36 is not scaled for screen density, unlike the
            // dp-based padding and margins.
            textView.SetTextSize(Android.Util.ComplexUnitType.Px, 36);

            // Make the view popup able take focus on touch
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, 0, 0.95f);
            layoutParams.SetMarginDp(Context, 5, 2, 5, 2);
            // The text has height 0 and weight 0.95, and the splitter has weight 0.05, so the
            // vertical layout gives the text most of the row's height and the splitter the rest.
            textView.LayoutParameters = layoutParams;
            // A disabled item is drawn at quarter opacity, matching IsEnabled below, which makes
            // it unselectable.
            textView.Alpha = commandItem.IsEnabled ? 1.0f : 0.25f;

            if (commandItem.ShowText)
            {
                textView.Text = commandItem.Text;
            }
            else
            {
                textView.Text = null;
            }

            Color textColor = Color.Black;
            // The emphasis colour fills a rounded background only when no icon is drawn. When an
            // icon is shown, the colour tints the icon instead and the text stays black with no
            // background.
            if (commandItem.EmphasisColor != null && (commandItem.Icon == null || commandItem.ShowImage == false))
            {
                // On the filled background, the text uses the foreground colour derived from the
                // emphasis colour instead of black.
                textColor = commandItem.EmphasisColor.Value.ToForegroundColor().ToUIColor();
                PaintDrawable paintDrawable = new PaintDrawable(commandItem.EmphasisColor.Value.ToUIColor());
                float cornerRadius = DisplayHelper.ConvertDpToPixel(3, Context);
                paintDrawable.SetCornerRadius(cornerRadius);
                textView.Background = paintDrawable;
            }
            else
            {
                // Clearing the background stops a recycled row from keeping a previous item's
                // fill.
                textView.Background = null;
            }
            textView.SetTextColor(textColor);

            if (commandItem.ShowImage && commandItem.Icon != null)
            {
                Color iconColor = Color.Black;
                if (commandItem.EmphasisColor != null)
                {
                    iconColor = commandItem.EmphasisColor.Value.ToUIColor();
                }

                // The icon is rendered at 32 by 32, then bounded to a 24 dp square and placed at
                // the start edge, which is left or right depending on layout direction.
                Drawable resourceDrawable = new WelriVio.UI.Images.UmaImageView(Android.App.Application.Context, commandItem.Icon, iconColor).ToDrawable(32, 32);
                var iconSize = (int)DisplayHelper.ConvertDpToPixel(24, Context);
                resourceDrawable.SetBounds(0, 0, iconSize, iconSize);
                textView.SetCompoundDrawablesRelative(resourceDrawable, null, null, null);
                textView.CompoundDrawablePadding = (int)DisplayHelper.ConvertDpToPixel(8, Context);
            }
            else
            {

                // Removes any icon left over from a recycled row.
                textView.SetCompoundDrawablesRelative(null, null, null, null);

            }

            view.GetChildAt(1).LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0, 0.05f);
            view.GetChildAt(1).SetBackgroundResource(Resource.Color.WeltadorGrayMedium);
            // The splitter shows only for positions listed in _splitterIndexes. Invisible still
            // reserves its space, so every row keeps the same layout whether or not its line
            // shows.
            view.GetChildAt(1).Visibility = _splitterIndexes != null && _splitterIndexes.Contains(position) ? ViewStates.Visible : ViewStates.Invisible;

            return view;
        }

        /// <summary>
        /// Returning false makes the list ask IsEnabled for each position.
        /// </summary>
        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        public override bool IsEnabled(int position)

        {
            // The result follows the item's IsEnabled, the same flag that sets the row's alpha in
            // GetView.
            return ((CommandItem)GetItem(position)).IsEnabled;
        }
    }
}
