using Android.App;
using Android.OS;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;

namespace Weltador.Mobile.MWorkOrder.Screens.WoActions
{
    /// <summary>
    /// Documents of a work task: a tab to add one and the list, each hidden when the parameter
    /// asks for it.
    /// </summary>
    [Activity]
    public class DocumentsTab : UmaTabActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = Localisation.Properties.Resources.Documents;
        }

        public override void SetupTabs()
        {
            var navParam = NavigationHelper.GetNavigationParameter<DocumentNavParam>(Intent);
            if (navParam == null || !navParam.HideAddScreen)
            {
                AddTab<AddDocument, DocumentNavParam>(Localisation.Properties.Resources.AddNew);
            }
            if (navParam == null || !navParam.HideListScreen)
            {
                AddTab<DocumentsList, DocumentNavParam>(Localisation.Properties.Resources.Documents);
            }
        }
    }
}
