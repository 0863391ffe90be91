/*
 * Applies the same session guard as the other session activities to FormActivity<T>. Here, base
 * creation runs inside OnCreateWithSession rather than before it, so it happens only with a valid
 * session.
 */
using Android.OS;
using Android.Runtime;
using WelriVio.Framework.App;
using WelriVio.UI.Forms;

namespace WelriVio.Framework.UI.Pages
{
   public abstract class SessionFormActivity<T> : FormActivity<T> where T : FormData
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
      /// Overrides must call this base version; otherwise FormActivity's OnCreate never runs on the
      /// session path.
      /// </summary>
      protected virtual void OnCreateWithSession(Bundle savedInstanceState)
      {
         base.OnCreate(savedInstanceState);
      }
   }
}
