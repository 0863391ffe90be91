/*
 * Immutable record of one navigation menu entry. The constructor copies each argument into a
 * get-only property. Because the constructor is internal, only this assembly creates entries and
 * outside code can only read them.
 */
using System;

namespace WelriVio.Metadata.Navigation
{
   public class MenuItemData
   {
      internal MenuItemData(String projectionName, NavigationType type, String label, String navigatorEntry,
                               String target, String icon, int sortOrder, String countFunction, String countEntitySet,
                               String visibleFunction)
      {
         ProjectionName = projectionName;
         Type = type;
         Label = label;
         NavigatorEntry = navigatorEntry;
         Target = target;
         Icon = icon;
         SortOrder = sortOrder;
         CountFunction = countFunction;
         CountEntitySet = countEntitySet;
         VisibleFunction = visibleFunction;
      }

      public String ProjectionName { get; }

      public NavigationType Type { get; }

      public String Label { get; }

      public String Target { get; }

      public String Icon { get; }

      /// <summary>
      /// Stored exactly as given, with no range or uniqueness check, so negative or repeated values
      /// pass through unchanged.
      /// </summary>
      public int SortOrder { get; }

      public String NavigatorEntry { get; }

      public String CountFunction { get; }

      public String CountEntitySet { get; }

      public String VisibleFunction { get; }
   }
}
