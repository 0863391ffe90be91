/*
 * Per-statement context: a StatementNow time, the DbParameter list, and WriteParameter, which
 * appends a value given its type and parameter index.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace WelriVio.Database
{
   public interface IStatementInfo
   {
      DateTime StatementNow { get; }
      IEnumerable<DbParameter> Parameters { get; }
      void WriteParameter( StringBuilder sb, Type parameterType, object value, int valueIndex );
   }
}
