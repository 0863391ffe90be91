/*
 * Builds the about screen in code, without a layout resource: a vertical list with an optional
 * icon, then one text line each for the app name and the client, protocol and framework versions,
 * each tagged with an automation identifier.
 */
namespace WelriVio.Framework.UI.Activities
{
    using System;
    using Android.App;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using WelriVio.Localization;
    using WelriVio.UI.Controls;
    using WelriVio.UI.Helpers;
    using UiResources = WelriVio.UI.Properties.Resources;

    /// <summary>
    /// The app's name, icon and versions: the app's, the protocol's and the framework's.
    /// </summary>
    [Activity]
    public class About : UmaActivity
    {
        public override bool ShowNavigationMenu => false;

        /// <summary>
        /// Null by default, so no icon is shown unless a subclass returns a drawable resource id.
        /// </summary>
        protected virtual int? AppIcon => null;

        protected virtual string AppName => ApplicationInfo.LoadLabel(PackageManager);

        protected virtual string ProtocolVersion => UiResources.ProtocolVersionNumber;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Strings.About;

            var layout = new LinearLayout(this) { Orientation = Android.Widget.Orientation.Vertical };
            layout.SetPaddingDp(16);
            if (AppIcon.HasValue)
            {
                var icon = new ImageView(this);
                icon.SetImageResource(AppIcon.Value);
                layout.AddView(icon);
            }
            AddLine(layout, null, AppName, AutomationIdentifiers.AppName);
            AddLine(layout, UiResources.ClientVersionLabel, PackageManager.GetPackageInfo(PackageName, 0).VersionName, AutomationIdentifiers.AppVersionNumber);
            AddLine(layout, UiResources.ProtocolVersionLabel, ProtocolVersion, AutomationIdentifiers.ProtocolVersionNumber);
            // Reads the version of the assembly that holds TouchApp; if it has none, the label is
            // followed by a space and nothing else.
            AddLine(layout, UiResources.FrameworkVersionLabel, typeof(TouchApp).Assembly.GetName().Version?.ToString(), AutomationIdentifiers.FrameworkVersionNumber);
            SetContentView(layout);
        }

        private void AddLine(LinearLayout layout, string label, string value, string automationIdentifier)
        {
            // The app name line passes no label, so its value stands alone; other lines join label
            // and value with one space, so label "Version" and value "1.2" give "Version 1.2".
            var text = new TextView(this) { Text = label == null ? value : label + " " + value };
            text.SetAutomationIdentifier(automationIdentifier);
            layout.AddView(text, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
        }
    }
}
