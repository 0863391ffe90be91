/*
 * Provider factory for SQLite: construction initializes the optional native batteries and creates
 * one connection pool, which NewConnection hands to every connection it builds along with this
 * factory, the logger and the trace flag. Disposing the factory disposes the base first and then
 * the pool.
 */
using System;
using System.Data.Common;
using System.Reflection;
using WelriVio.Utility;

namespace WelriVio.Database.SQLite
{
   [DbFactory]
   public class SQLiteFactory : DbProviderFactory
   {
      private SQLiteConnectionPool m_pool;

      public SQLiteFactory()
      {
         // The e_sqlite3 batteries are loaded by reflection, so the assembly stays optional. When
         // it is absent, no provider is set up here.
         var type = Type.GetType("SQLitePCL.Batteries_V2, SQLitePCLRaw.batteries_v2");
         if (type != null)
            type.GetTypeInfo().GetDeclaredMethod("Init").Invoke(null, null);
         m_pool = new SQLiteConnectionPool();
      }

      public override string ProviderName
      {
         get { return "WelriVio.Database.SQLite"; }
      }

      public override SqlBuilder Builder
      {
         get { return SQLiteBuilder.Instance; }
      }

      public override DbConnectionStringBuilder CreateConnectionStringBuilder()
      {
         return new SQLiteConnectionStringBuilder();
      }

      /// <summary>
      /// Lets internal callers report a disposed connection to the base ConnectionDisposed.
      /// </summary>
      internal void DisposeConnection(SQLiteConnection connection)
      {
         ConnectionDisposed(connection);
      }

      protected override DbConnection NewConnection(string connectionString, IMapEnumeration enumMapper)
      {
         var pool = m_pool;
         // A null pool raises ObjectDisposedException instead of building a connection.
         if (pool == null)
            throw new ObjectDisposedException("SQLiteFactory");
         return new SQLiteConnection(this, connectionString, pool, enumMapper, Logger, TraceFlag);
      }

      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);
         if (disposing)
            UsefulExtensions.ThreadSafeDispose(ref m_pool);
      }
   }
}
