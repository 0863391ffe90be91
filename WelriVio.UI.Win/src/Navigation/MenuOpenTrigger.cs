/*
 * A state trigger that is active while Shell.Current reports the menu open, and inactive when
 * there is no shell. Each instance adds a weak reference to a static list that NotifyMenuUpdate
 * walks to refresh live triggers and prune collected ones.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Navigation
{
    public class MenuOpenTrigger : StateTriggerBase
    {

        private static List<System.WeakReference<MenuOpenTrigger>> allTriggers = new List<System.WeakReference<MenuOpenTrigger>>();
        public MenuOpenTrigger()
        {
            allTriggers.Add(new System.WeakReference<MenuOpenTrigger>(this));

            Update();
        }

        private void Update()
        {

            var shell = Shell.Current;

            var active = shell != null && shell.IsMenuOpen;
            // Unlike the collapsed trigger, no IsActive property is kept; only the visual state
            // trigger is set.
            SetActive(active);

        }

        internal static void NotifyMenuUpdate()
        {
            HashSet<System.WeakReference<MenuOpenTrigger>> triggersToRemove = new HashSet<System.WeakReference<MenuOpenTrigger>>();

            foreach (var trigger in allTriggers)
            {
                if (trigger.TryGetTarget(out MenuOpenTrigger target))
                {
                    target.Update();
                }
                else
                {
                    triggersToRemove.Add(trigger);
                }
            }

            allTriggers.RemoveAll(x => triggersToRemove.Contains(x));
        }

    }
}
