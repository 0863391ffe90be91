/*
 * Runs caller callbacks against a DbCommand, either plainly or in a transaction, in action or
 * result-returning form.
 */
using System;
using WelriVio.Database;

namespace WelriVio.Data
{
   public interface IDbEntityProvider
   {
      // Performing commands.

      void CommandA(Action<DbCommand> act);
      T    CommandF<T>(Func<DbCommand, T> func);

      void TransactionA(Action<DbCommand> act);
      T    TransactionF<T>(Func<DbCommand, T> func);
   }
}
