/*
 * Shows an alert dialog titled with the third-party software string, with the license text from
 * the fragment's arguments as its message and a single Close button.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Resource = WelriVio.Framework.Resource;
using SR = WelriVio.Localization.Strings;
using AndroidX.Fragment.App;

namespace WelriVio.Framework.UI.Fragments
{
   public class ThirdPartyLicensesDialogFragment : AndroidX.Fragment.App.DialogFragment
   {
      public const string LicenseTextArg = "LicensesText";

      public override Dialog OnCreateDialog(Bundle savedInstanceState)
      {
         // Callers must set Arguments with text under LicenseTextArg before the dialog is shown.
         string licenseText = Arguments.GetString(LicenseTextArg);
         AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
         builder.SetTitle(SR.ThirdPartySoftware)
             .SetMessage(licenseText)
             .SetPositiveButton(SR.Close, CloseDialog);
         return builder.Create();
      }

      /// <summary>
      /// The handler is empty, because pressing an alert button closes the dialog by itself.
      /// </summary>
      void CloseDialog(object sender, DialogClickEventArgs e) {}
   }
}
