/*
 * Hosts two tabs for one object: details and actions. Both tabs receive an ObjectNavParam and read
 * the object's contract and code from it. The bookmark item is created in OnCreate, and OnStart
 * sets its subtext to the object code taken from the launching intent.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    [Activity]
    class ObjectInfoTabs : UmaTabActivity, IBookmarkedLocation
    {
        private ObjectNavParam _navParam;

        public BookmarkItem BookmarkMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            BookmarkMenuItem = new BookmarkItem(Localisation.Properties.Resources.Object) { Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_tree_bookmark_white_transparent_24dp), };
        }

        protected override void OnStart()
        {
            base.OnStart();
            _navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            // If the intent has no parameter, the null-conditional leaves the subtext null instead
            // of throwing.
            BookmarkMenuItem.SubText = _navParam?.MchCode;
        }

        public override void SetupTabs()
        {
            // Both tabs are added with the ObjectNavParam type, which is the type ObjectDetail and
            // ObjectActionsMenu read from their Arguments.
            AddTab<ObjectDetail, ObjectNavParam>(Localisation.Properties.Resources.Details, 0);
            AddTab<ObjectActionsMenu, ObjectNavParam>(Localisation.Properties.Resources.Actions, 0);
        }
    }
}
