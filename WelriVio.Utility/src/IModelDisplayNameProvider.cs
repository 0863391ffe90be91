using System;

namespace WelriVio.Utility
{
   /// <summary>
   /// Provides displaynames.
   /// </summary>
   public interface IModelDisplayNameProvider
   {
      /// <summary>
      /// Attempts to get a displayname for model row entities.
      /// </summary>
      /// <param name="rowType">Row type of the entity.</param>
      /// <param name="displayName">Displayname of the entity.</param>
      /// <returns><em>True</em> if displayname is found and returned, <em>false</em> otherwise.</returns>
      bool TryGetEntityDisplayName(Type rowType, out string displayName);

      /// <summary>
      /// Attempts to get a displayname for a attribute within an entity.
      /// </summary>
      /// <param name="rowType">Row type of the entity.</param>
      /// <param name="attribute">Attribute within the entity.</param>
      /// <param name="displayName">Displayname of the attribute.</param>
      /// <returns><em>True</em> if displayname is found and returned, <em>false</em> otherwise.</returns>
      bool TryGetEntityAttributeDisplayName(Type rowType, string attribute, out string displayName);

      /// <summary>
      /// Attempts to get a displayname for an enumeration.
      /// </summary>
      /// <param name="enumType">Enumeration type.</param>
      /// <param name="value">Value within the enum.</param>
      /// <param name="displayName">Displayname of the enumeration value.</param>
      bool TryGetEnumerationDisplayName(Type enumType, object value, out string displayName);
   }
}
