/*
 * Base fragment, usable only inside a UmaActivity, that keeps its own list of action menu items
 * and mirrors it into the host's options menu. Items are added to the menu when Android builds it,
 * synced on each prepare and routed to their OnSelected callbacks when tapped. SetStatusIcon and
 * item property changes invalidate the menu so it is rebuilt from the list.
 */
namespace WelriVio.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;

    using AndroidX.Fragment.App;

    using WelriVio.Framework;
    using WelriVio.Framework.UI.Elements;
    using WelriVio.Localization;
    using WelriVio.UI.Helpers;
    using WelriVio.UI.Images;
    using WelriVio.UI.Services;
    using WelriVio.Utility;

    public class UmaFragment : Fragment
    {
        /// <summary>
        /// Items in insertion order; the options menu is built from this list, so a change here
        /// shows only after the menu is invalidated.
        /// </summary>
        private readonly List<ActionMenuItem> _actionMenuItems = new List<ActionMenuItem>();

        /// <summary>
        /// Status item made by the last SetStatusIcon call with a non-null icon, kept so the next
        /// call can remove it first.
        /// </summary>
        private ActionMenuItem _statusMenuItem;

        /// <summary>Gets <see cref="UmaActivity"/> associated with the fragment.</summary>
        protected new UmaActivity Activity => (UmaActivity)base.Activity ?? (UmaActivity)ParentFragment?.Activity;

        /// <summary>Gets the title of the fragment.</summary>
        public virtual string Title { get; }

        /// <summary>Gets or sets the value of <see cref="IThemeService"/>.</summary>
        protected IThemeService ThemeService { get; private set; }

        /// <inheritdoc />
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // Checked against the base Activity, so a host that is not a UmaActivity fails at
            // attach time rather than later in the casts of the Activity property.
            if (base.Activity is not UmaActivity)
            {
                throw new NotSupportedException("UmaFragment can only be used within a UmaActivity");
            }

            Resolver.TryResolve(out IThemeService themeService);
            ThemeService = themeService;
        }

        /// <inheritdoc />
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            _actionMenuItems.ForEach(actionMenuItem =>
            {
                var icon = actionMenuItem.Icon;

                if (icon != null && actionMenuItem.ShouldTint)
                {
                    // Mutate gives this drawable its own state before the color filter, so the
                    // tint does not spread to other drawables loaded from the same resource; it is
                    // done only above API level M.
                    if (Build.VERSION.SdkInt > BuildVersionCodes.M)
                    {
                        icon.Mutate();
                    }

                    icon.SetColorFilter(ThemeService.GetBrandingColor(BrandElement.NavigationBar).ToUIColor(), PorterDuff.Mode.SrcIn);
                }

                actionMenuItem.IsNavigatorText = true;
                menu.Add(actionMenuItem);
                actionMenuItem.PropertyChanged += ActionMenuItem_PropertyChanged;
            });
        }

        /// <inheritdoc />
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            foreach (var actionMenuItem in _actionMenuItems)
            {
                var platMenuItem = menu.FindItem(actionMenuItem.Id);
                // Items with no platform counterpart, such as ones added after the menu was last
                // built, are skipped.
                if (platMenuItem == null)
                {
                    continue;
                }

                platMenuItem.SetProperties(actionMenuItem);
            }
        }

        /// <summary>Sets the <see cref="StatusIcon"/> of the associated <see cref="UmaActivity"/>.</summary>
        /// <param name="statusIcon">The <see cref="StatusIcon"/> to set.</param>
        protected void SetStatusIcon(StatusIcon statusIcon)
        {
            if (_statusMenuItem != null)
            {
                // Any earlier status item is dropped first, so repeated calls do not pile up; a
                // null statusIcon only removes it.
                RemoveActionMenuItem(_statusMenuItem);
            }

            if (statusIcon != null)
            {
                var iconColor = statusIcon.Image.Color.Value;
                var iconDrawable = new UmaImageView(Android.App.Application.Context, statusIcon.Image).ToDrawable(24, 24);
                iconDrawable.SetColorFilter(iconColor.ToUIColor(), PorterDuff.Mode.SrcIn);

                // ShouldTint is false so OnCreateOptionsMenu keeps the icon's own color instead of
                // the navigation bar color.
                _statusMenuItem = new ActionMenuItem(Strings.Status)
                {
                    ShowAsAction = ShowAsAction.Always,
                    Icon = iconDrawable,
                    ShouldTint = false,
                    Order = 99,
                    AutomationIdentifier = AutomationIdentifiers.StatusIndicatorIcon,
                };

                AddActionMenuItem(_statusMenuItem);
            }

            // Invalidating makes Android build the menu again, now from the updated list.
            Activity?.InvalidateOptionsMenu();
        }

        /// <inheritdoc />
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Matches the tapped platform item by Id; returning false when no item or no
            // OnSelected callback is found lets the activity or other fragments handle the
            // selection.
            var actionMenuItem = _actionMenuItems.Find(mi => mi.Id == item.ItemId);
            if (actionMenuItem?.OnSelected != null)
            {
                actionMenuItem.OnSelected(actionMenuItem, item);
                return true;
            }

            return false;
        }

        /// <summary>Handles back navigation for the fragment.</summary>
        public virtual NavigationBackResult OnBackPressed()
        {
            return NavigationBackResult.StillNeedsHandling;
        }

        /// <summary>Adds a <see cref="ActionMenuItem"/> to the fragment's action menu.</summary>
        /// <param name="menuItem">The <see cref="ActionMenuItem"/> to add.</param>
        public void AddActionMenuItem(ActionMenuItem menuItem)
        {
            _actionMenuItems.Add(menuItem);
            // HasOptionsMenu makes Android include this fragment when building the options menu;
            // the menu itself is not invalidated here.
            HasOptionsMenu = true;
        }

        /// <summary>Removes a <see cref="ActionMenuItem"/> from the fragment's action menu.</summary>
        /// <param name="menuItem">The <see cref="ActionMenuItem"/> to remove.</param>
        public void RemoveActionMenuItem(ActionMenuItem menuItem)
        {
            // The platform menu keeps the item until it is rebuilt, as SetStatusIcon does through
            // InvalidateOptionsMenu.
            _actionMenuItems.Remove(menuItem);
        }

        /// <summary>Invalidates the options menu when a <see cref="ActionMenuItem"/> changes.</summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="propertyChangedEventArgs">The event data.</param>
        private void ActionMenuItem_PropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            Activity?.InvalidateOptionsMenu();
        }
    }
}
