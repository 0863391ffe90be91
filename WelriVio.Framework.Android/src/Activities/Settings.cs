/*
 * Settings screen that shows SettingsFormData in the settings layout, with the navigation menu
 * enabled.
 */
namespace WelriVio.Framework.UI.Activities
{
    using Android.App;
    using Android.OS;
    using WelriVio.Framework.Data;
    using WelriVio.Framework.UI.Fragments;
    using WelriVio.Localization;
    using WelriVio.UI.Forms;
    using Unity;

    [Activity(Label = "Settings")]
    public class Settings : FormActivity<SettingsFormData>
    {
        public override bool ShowNavigationMenu => true;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Strings.Settings;
            SetContentView(Resource.Layout.settings);

            // Triggers Initialize, which assigns the injected SettingsFormData as the form data.
            Resolver.BuildUp(this);
        }

        [InjectionMethod]
        public void Initialize(SettingsFormData settingsFormData)
        {
            FormData = settingsFormData;
        }
    }
}
