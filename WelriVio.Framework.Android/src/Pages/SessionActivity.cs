/*
 * Lets subclass creation run only when a resolved ITouchApp has an initialized current session.
 * Otherwise it finishes the task's activities, completes base creation without saved state and
 * asks the app to navigate to its start.
 */
using Android.OS;
using Android.Runtime;
using WelriVio.Framework.App;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Pages
{
   public abstract class SessionActivity : UmaActivity
   {
      protected sealed override void OnCreate(Bundle savedInstanceState)
      {
         if (!Resolver.TryResolve(out ITouchApp touchapp) || touchapp.CurrentSession == null || !touchapp.CurrentSession.IsInitialized)
         {
            this.FinishAffinity();

            // The base creation still runs with null so the activity is created, but any saved
            // state is discarded.
            base.OnCreate(null);

            // touchapp is null when resolution failed, so navigation is skipped then.
            touchapp?.NavigateToApp();
         }
         else
         {
            base.OnCreate(savedInstanceState);
            OnCreateWithSession(savedInstanceState);
         }
      }

      protected abstract void OnCreateWithSession(Bundle savedInstanceState);
   }
}
