using System.Diagnostics;
using System.Linq;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Represents a path to an attribute.
    /// </summary>
    /// <remarks>
    /// This class does not need to know about up the structures and entities,
    /// since there can be no circularity in the path.
    /// Circularity is only possible within a single structure or entity,
    /// and only paths that go outside the entity or structure is recorded in this class.
    /// Paths within an entity or structure are handled by the callers and removed before Create is called.
    /// </remarks>
    [DebuggerDisplay("{" + nameof(Path) + "}")]
    public sealed class AttributePath
   {
      /// <summary>
      /// The character that is used to separate the reference name from the attribute name in the path.
      /// </summary>
      public const char PathSeparator = '.';


      /// <summary>
      /// Gets the path in the form "Alias.Attribute"
      /// </summary>
      public string Path { get; }


      /// <summary>
      /// Gets the reference name, or null if not specified.
      /// </summary>
      public string RefName { get; }


      /// <summary>
      /// Gets the attribute name.
      /// Note: Can be an empty string, but is never null.
      /// </summary>
      public string AttributeName { get; }


      /// <summary>
      /// Creates an AttributePath instance from a string.
      /// </summary>
      public static AttributePath Create(string attributePath)
      {
         if (string.IsNullOrEmpty(attributePath))
         {
            return null;
         }
         return Create(null, attributePath);
      }


      /// <summary>
      /// Creates an AttributePath instance from a string that optionally starts with an alias name which will be ignored.
      /// </summary>
      public static AttributePath Create(string alias, string attributePath)
      {
         if (string.IsNullOrEmpty(attributePath))
         {
            return null;
         }

         if (!string.IsNullOrEmpty(alias))
         {
            // Remove optional alias name prefix.
            string prefix = alias + PathSeparator;
            // The alias is stripped only when followed by the separator, so "Ord.Qty" with alias
            // "Ord" becomes "Qty", while "Order.Qty" is left alone.
            if (attributePath.StartsWith(prefix))
            {
               attributePath = attributePath.Substring(prefix.Length);
            }
         }

         // Split the path
         string[] parts = attributePath.Split(PathSeparator);
         // Rejects leading, trailing or doubled separators, e.g. ".Qty" or "Ref..Qty", which would
         // give empty parts.
         if (parts.Any(x => string.IsNullOrEmpty(x)))
         {
            return null;
         }
         // Only one level of reference is allowed: "Ref.Qty" gives RefName "Ref" and AttributeName
         // "Qty".
         if (parts.Length == 2)
         {
            return new AttributePath(attributePath, parts[0], parts[1]);
         }
         else if (parts.Length == 1)
         {
            return new AttributePath(attributePath, null, parts[0]);
         }

         // Paths with two or more separators, such as "A.B.C", are not supported and yield null.
         return null;
      }


      /// <summary>
      /// Path keeps the text after alias removal, not the caller's original string.
      /// </summary>
      private AttributePath(string path, string refName, string attributeName)
      {
         Path = path;
         RefName = refName;
         AttributeName = attributeName;
      }
   }
}
