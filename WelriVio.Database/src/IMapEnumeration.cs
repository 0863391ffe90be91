/*
 * Looks up enumeration metadata for a C# enum type.
 */
using System;

namespace WelriVio.Database
{
   public interface IMapEnumeration
   {
      IMetaEnumeration GetEnumeration( Type enumType );
   }
}
