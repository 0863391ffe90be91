/*
 * Appends an object's SQL to a StringBuilder, shaped by the write mode.
 */
using System.Text;

namespace WelriVio.Database
{
   public interface IWriteSql
   {
      void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode );
   }
}
