/*
 * Hosts the spare part screen as a tabbed activity with a bookmark entry. OnCreate creates the
 * bookmark item with its title and icon. OnStart then reads the SparePartNavParam from the Intent
 * and shows its part number as the bookmark subtitle. SetupTabs adds a details tab and a
 * detached-parts tab; both read a SparePartNavParam from their Arguments.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Weltador.Mobile.MWorkOrder.Core;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Framework.UI;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Services;
namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    [Activity]
    class ObjectSpareTabs : UmaTabActivity, IBookmarkedLocation
    {
        private SparePartNavParam _navParam;
        public BookmarkItem BookmarkMenuItem { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Created in OnCreate, so BookmarkMenuItem is non-null by the time OnStart sets its
            // subtitle.
            BookmarkMenuItem = new BookmarkItem(Localisation.Properties.Resources.SpareDetails)
            {
                Icon = ContextCompat.GetDrawable(Android.App.Application.Context, Resource.Drawable.ic_bookmark_outline_white_24dp)
            };
        }

        protected override void OnStart()
        {
            base.OnStart();
            _navParam = NavigationHelper.GetNavigationParameter<SparePartNavParam>(Intent);
            // With no navigation parameter the subtitle becomes null instead of throwing.
            BookmarkMenuItem.SubText = _navParam?.PartNo;
        }

        public override void SetupTabs()
        {
            // Tab order follows call order: details first, detached parts second.
            AddTab<ObjectSpareDetail, SparePartNavParam>(Localisation.Properties.Resources.Details);
            AddTab<ObjectDetachedPartList, SparePartNavParam>(Localisation.Properties.Resources.DetachedPartsTitle);
        }
    }
}
