/*
 * Applies the same session guard to UmaTabActivity. As in the form variant, base creation runs
 * inside the virtual OnCreateWithSession, so it happens only when a valid session exists.
 */
using Android.OS;
using Android.Runtime;
using WelriVio.Framework.App;
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Pages
{
   public abstract class SessionTabActivity : UmaTabActivity
   {
      protected sealed override void OnCreate(Bundle savedInstanceState)
      {
         if (!Resolver.TryResolve(out ITouchApp touchapp) || touchapp.CurrentSession == null || !touchapp.CurrentSession.IsInitialized)
         {
            this.FinishAffinity();

            base.OnCreate(null);

            touchapp?.NavigateToApp();
         }
         else
         {
            OnCreateWithSession(savedInstanceState);
         }
      }

      /// <summary>
      /// Overrides must call this base version, or UmaTabActivity's OnCreate is skipped when a
      /// session exists.
      /// </summary>
      protected virtual void OnCreateWithSession(Bundle savedInstanceState)
      {
         base.OnCreate(savedInstanceState);
      }
   }
}
