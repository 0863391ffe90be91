using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelriVio.Localization;
using WelriVio.Utility;

namespace WelriVio.Database
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class DbFactoryAttribute : Attribute
    {
        public DbFactoryAttribute()
        { }
    }

    public abstract class DbProviderFactory : IDisposable
    {
        //
        // This class returns a DbProvider instance based on the supplied assembly path.
        // The returned DbProvider is customised for that assembly, and so we do not
        // expose any method to get it directly (ie It's abstract!).
        // The provider assembly is the (.NET) assembly that gets chosen at run-time.
        //
        #region Public Interface

        public abstract string ProviderName { get; }
        public abstract SqlBuilder Builder { get; }

        public abstract DbConnectionStringBuilder CreateConnectionStringBuilder();

        /// <summary>
        /// Returns the first exported type marked with DbFactoryAttribute that can be created as a
        /// DbProviderFactory. Load and creation failures are logged and give null, and only an
        /// empty path throws.
        /// </summary>
        public static DbProviderFactory Create(string dllPath, ILogger logger)
        {
            if (string.IsNullOrEmpty(dllPath)) throw new ArgumentNullException(nameof(dllPath));

            DbProviderFactory result = null;

            Assembly assembly = null;
            try
            {
                // AssemblyName parses this string as an assembly display name.
                assembly = Assembly.Load(new AssemblyName(dllPath));
            }
            catch (Exception exc)
            {
                logger.Error(Strings.LoadDbProviderFactoryAssemblyError, dllPath, exc.FormatXml());
            }

            if (assembly != null)
            {
                var found = false;
                foreach (var type in assembly.ExportedTypes)
                {
                    // The attribute is not inherited, so each factory class must carry it itself.
                    if (type.GetTypeInfo().GetCustomAttributes<DbFactoryAttribute>(false).Any())
                    {
                        found = true;
                        try
                        {
                            // Creation needs a public parameterless constructor. A marked type
                            // that is not a DbProviderFactory is logged and the scan goes on.
                            result = Activator.CreateInstance(type) as DbProviderFactory;
                            if (result != null)
                            {
                                result.Logger = logger;
                                break;
                            }
                            else
                            {
                                logger.Error(Strings.DbProviderFactoryWrongType, type.FullName);
                            }
                        }
                        catch (Exception exc)
                        {
                            logger.Error(Strings.CreateDbProviderFactoryError, type.FullName, exc.FormatXml());
                        }
                    }
                }

                // MissingDbFactory is logged only when no type is marked at all. If every marked
                // type fails, the result is still null, without this message.
                if (!found)
                {
                    logger.Error(Strings.MissingDbFactory, dllPath);
                }
            }

            return result;
        }

        /// <summary>
        /// Create a new connection for the connection string and and optional enum mapper.
        /// </summary>
        /// <param name="connectionString"> connection string.</param>
        /// <param name="enumMapper">optional mapper for enums in the .NET assembly.</param>
        public DbConnection CreateConnection(string connectionString, IMapEnumeration enumMapper)
        {
            // A null collection is treated as disposed.
            var connections = m_connections;
            if (connections == null) throw new ObjectDisposedException("DbProviderFactory");

            DbConnection connection;
            try
            {
                connection = NewConnection(connectionString, enumMapper);
            }
            catch (Exception exc)
            {
                Logger.Error(Strings.NewConnectionError, exc.FormatXml());
                throw;
            }
            if (connection != null)
            {
                // Don't try to add a null connection
                connections.Add(connection);
            }
            // A null connection from NewConnection goes back to the caller without being recorded.
            return connection;
        }

        /// <summary>
        /// A provider specific log.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Optional set/unset trace mode.
        /// </summary>
        public bool TraceFlag { get; set; }

        #endregion Public Interface

        #region Internal

        protected DbProviderFactory()
        {
            m_connections = new SynchronisedCollection<DbConnection>();    // There's no reason to limit the number of connections
        }

        #endregion Internal

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~DbProviderFactory()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Removes the connection from the collection; null or unknown connections are ignored.
        /// </summary>
        protected void ConnectionDisposed(DbConnection connection)
        {
            var db = m_connections;
            if (connection != null && db != null)
            {
                db.Remove(connection);
            }
        }

        #endregion

        #region Private

        protected abstract DbConnection NewConnection(string connectionString, IMapEnumeration enumMapper);

        private ICollection<DbConnection> m_connections;
        #endregion
    }
}
