/*
 * Provides a toolbar action for remote assistance that mirrors a RemoteAssistanceCommandItem. It
 * listens for the command's property changes and copies its IsEnabled and IsVisible onto the menu
 * item. Selecting the item runs the command's ExecuteAsync.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Graphics;
using Android.Views;
using WelriVio.Framework.RemoteAssistance;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;

namespace WelriVio.RemoteAssistance
{
    public sealed class RemoteAssistanceButton : ActionMenuItem
    {
        private readonly RemoteAssistanceCommandItem _commandItem;

        public RemoteAssistanceButton(RemoteAssistanceCommandItem commandItem) : base(Strings.RemoteAssistance)
        {
            // A null command item is rejected at once, because every handler below reads from it.
            _commandItem = commandItem ?? throw new ArgumentNullException(nameof(commandItem));
            // A weak subscription is used, so the command item does not keep this button alive.
            _commandItem.WeakPropertyChanged += CommandItem_WeakPropertyChanged;
            ShowAsAction = ShowAsAction.Always;
            ShouldTint = false;
            TintColor = Resource.Color.WeltadorWhite;
            OnSelected = DoAction;
            // The command's icon is drawn in white at 24 by 24 and tinting is turned off above, so
            // it keeps that colour.
            Icon = new UmaImageView(Application.Context, commandItem.Icon, Color.White).ToDrawable(24, 24);
            UpdateVisibility();
            UpdateEnabled();
        }

        private async void DoAction(MenuItem menuItem, IMenuItem platformMenuItem)
        {
            await _commandItem.ExecuteAsync();
        }

        private void CommandItem_WeakPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the property that changed is re-read; changes to any other property are
            // ignored.
            if (e.PropertyName == nameof(_commandItem.IsEnabled))
                UpdateEnabled();
            else if (e.PropertyName == nameof(_commandItem.IsVisible))
                UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            Visible = _commandItem.IsVisible;
        }

        private void UpdateEnabled()
        {
            Enabled = _commandItem.IsEnabled;
        }
    }
}
