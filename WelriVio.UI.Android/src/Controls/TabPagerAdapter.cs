/*
 * A fragment pager adapter that builds each tab's fragment lazily from a registered type and
 * optional arguments. When a fragment remembered under a tag is still in the FragmentManager and
 * its type fits, it is reused. InstantiateItem records the tag the base adapter gave each position
 * and runs the tab's creation callback. SaveState and RestoreState carry those tags alongside the
 * base adapter state, so GetItem can find restored fragments. SetPrimaryItem tracks the fragment
 * currently shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Registration data for one tab. Fragment caches the instance once GetItem has produced it,
    /// and OnCreate wraps the caller's typed callback.
    /// </summary>
    internal class TabInfo
    {
        public int Icon { get; set; }
        public Type TabType { get; set; }
        public Action<object> OnCreate { get; set; }
        public Bundle TabArgument { get; set; }
        public string Title { get; set; }
        public Fragment Fragment { get; set; }
    }

    public class TabPagerAdapter : FragmentPagerAdapter
    {
        public override int Count => _tabInfoList.Count;
        public Fragment CurrentFragment { get; private set; }

        private readonly FragmentManager _fragmentManager;
        private readonly List<TabInfo> _tabInfoList = new List<TabInfo>();
        private readonly Dictionary<int, string> _tabTags = new Dictionary<int, string>();

        public TabPagerAdapter(FragmentManager fragmentManager) : base(fragmentManager)
        {
            _fragmentManager = fragmentManager;
        }

        public void ClearTabs()
        {
            _tabInfoList.Clear();
            _tabTags.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The typed callback is wrapped so it receives the fragment cast with as T, and a null
        /// callback is skipped. The new() constraint allows GetItem to build T through its
        /// parameterless constructor.
        /// </summary>
        public void AddTab<T>(string title, int icon, Bundle arguments, Action<T> onCreate = null) where T : Fragment, new()
        {
            _tabInfoList.Add(new TabInfo
            {
                TabType = typeof(T),
                TabArgument = arguments,
                Title = title,
                Icon = icon,
                OnCreate = (x) => { onCreate?.Invoke(x as T); }
            });
            NotifyDataSetChanged();
        }

        internal TabInfo GetTabInfo(int position)
        {
            return _tabInfoList[position];
        }

        public int GetIcon(int position)
        {
            return _tabInfoList[position].Icon;
        }

        /// <summary>
        /// Resolution order: the cached instance first, then a fragment found under the saved tag
        /// if TypeHelper.CanCast accepts its type for the tab, then a new instance. Registered
        /// arguments are assigned whenever they are non-null, and the result is cached on the tab.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            var tabInfo = _tabInfoList[position];
            if (tabInfo.Fragment != null)
            {
                return tabInfo.Fragment;
            }
            Fragment result = null;
            if (_tabTags.TryGetValue(position, out string tag))
            {
                result = _fragmentManager.FindFragmentByTag(tag);
                if (result != null && !(TypeHelper.CanCast(result.GetType(), tabInfo.TabType)))
                {
                    result = null;
                }
            }
            if (result == null)
            {
                result = (Fragment)Activator.CreateInstance(tabInfo.TabType);
            }
            if (tabInfo.TabArgument != null)
            {
                result.Arguments = tabInfo.TabArgument;
            }
            tabInfo.Fragment = result;
            return result;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var result = (Fragment)base.InstantiateItem(container, position);
            // Stores the tag by position so SaveState can persist it and GetItem can look the
            // fragment up after a restore. The OnCreate callback runs on every instantiation, not
            // only the first.
            _tabTags[position] = result.Tag;
            if (result != null)
            {
                _tabInfoList[position].OnCreate(result);
            }

            return result;
        }

        public override IParcelable SaveState()
        {
            Bundle bundle = new Bundle();
            bundle.PutParcelable("instanceState", base.SaveState());
            // Tags are written in position order. RestoreState puts them back at indexes 0, 1, 2
            // and so on in that same order.
            bundle.PutStringArray("tabTags", _tabTags.OrderBy(x => x.Key).Select(x => x.Value).ToArray());

            return bundle;
        }

        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            // Only a Bundle written by SaveState is unpacked; any other state goes to the base
            // adapter unchanged.
            if (state is Bundle bundle)
            {
                string[] tabTags = bundle.GetStringArray("tabTags");
                _tabTags.Clear();
                if (tabTags != null)
                {
                    for (int i = 0; i < tabTags.Length; i++)
                    {
                        _tabTags[i] = tabTags[i];
                    }
                }
                base.RestoreState((IParcelable)bundle.GetParcelable("instanceState"), loader);
                return;
            }

            base.RestoreState(state, loader);
        }

        /// <summary>
        /// Matches the exact registered type, not subclasses, and returns the first such tab. It
        /// goes through GetItem, so the fragment may be created here; null means no tab has that
        /// type.
        /// </summary>
        public Fragment GetItemByTabType<TFragment>() where TFragment : Fragment
        {
            for (int i = 0; i < _tabInfoList.Count; i++)
            {
                if (_tabInfoList[i].TabType == typeof(TFragment))
                {
                    return GetItem(i);
                }
            }

            return null;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            base.SetPrimaryItem(container, position, @object);

            // CurrentFragment only changes when the primary item is a Fragment different from the
            // current one.
            if (@object is Fragment fragment && CurrentFragment != fragment)
            {
                CurrentFragment = fragment;
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(_tabInfoList[position].Title);
        }
    }
}
