using System;
using System.Collections.Generic;

namespace WelriVio.Database
{
   public interface IMetaEnumeration
   {
      // The enum name is the full namespace qualified name of the enumeration
      // and is as exposed by the meta data
      string Name { get; }
      // The enum type is a C# enumeration type reference
      System.Type EnumType { get; }
      /// <summary>
      /// Values pairs each server value with its local enum value.
      /// </summary>
      IEnumerable<IMetaEnumValue> Values { get; }
   }
}
