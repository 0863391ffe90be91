/*
 * Column spec that also reports its .NET value type.
 */
using System;

namespace WelriVio.Database
{
   public interface ITypedColumnSpec : IColumnSpec
   {
      Type ColumnType { get; }
   }

}
