/*
 * An abstract base for the new-work-order forms that adds a title, fixed by the constructor, to
 * the base form's name and profile.
 */
using WelriVio.Framework.Profiles;

namespace Weltador.Mobile.MWorkOrder.Core.Forms.NewWork
{
   public abstract class NewWoFormData : HideableFormData
   {
      public virtual string Title { get; private set; }

      protected NewWoFormData( string formName, IRoamingProfile roamingProfile, string title )
         : base( formName, roamingProfile )
      {
         Title = title;
      }
   }
}
