/*
 * Manages one SQLite database file per id for the data context type T. It creates a file with a
 * single DatabaseInfo row, imports and exports the data as XML, checks passwords at login, and
 * deletes files. A connection is held as a DbInternal plus ConnectedDatabaseId; Connect sets both
 * and Disconnect clears them and disposes the shared provider factory. CreateDbInternal can build
 * a mapping that includes the custom fields, enumerations and relations stored in the database
 * itself. Most public calls start with Disconnect or end with Connect, so they replace any earlier
 * connection.
 */
namespace WelriVio.Framework
{
	using WelriVio.Data;
	using WelriVio.Data.Sync;
	using WelriVio.Database;
	using WelriVio.Utility;
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml;

	public abstract class DatabaseController<T> : IDatabaseController, IDataContextProvider, WelriVio.AppData.Model.IDataContextProvider where T : DataContext
	{
		/// <summary>
		/// The {0} placeholder takes the database id, so id 3 gives data source database_3.db. That
		/// is the same name DbFileName yields for existence checks and deletes.
		/// </summary>
		const string DbConnectionString = "Transaction Timeout=15;data source=database_{0}.db";
		const string DbFileName = "database_{0}.db";
		const string DllPath = "WelriVio.Database.SQLite, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

		readonly ILogger _logger;
		readonly IModelDisplayNameProvider _modelDisplayNameProvider;
		/// <summary>
		/// Created on first use by CreateDbInternal and shared by every DbInternal built until
		/// Disconnect disposes it.
		/// </summary>
		DbProviderFactory _factory;
		DbInternal _dbInternal;
		Boolean _traceFlag;

		protected DatabaseController(ILogger logger, IModelDisplayNameProvider modelDisplayNameProvider)
		{
			_logger = logger;
			_modelDisplayNameProvider = modelDisplayNameProvider;
			// -1 marks the disconnected state; methods that need a connection reject values below
			// zero.
			this.ConnectedDatabaseId = -1;
		}

		public int ConnectedDatabaseId { get; set; }

		public Boolean DoesDatabaseExist(int id)
		{
			if (id < 0)
				throw new ArgumentOutOfRangeException(nameof(id));

			var fileName = String.Format(CultureInfo.InvariantCulture, DbFileName, id);
			return DataSourceHelper.Instance.FileExists(fileName);
		}

		public void CreateDatabaseForUser(int id, String userName, String password)
		{
			if (id < 0)
				throw new ArgumentOutOfRangeException(nameof(id));

			// Only a connection to this same id is dropped before CreateDatabase rebuilds the
			// schema in that file. The new row records the hashed password and the current schema
			// and app versions.
			if (this.ConnectedDatabaseId == id)
				this.Disconnect();

			var connectionString = String.Format(CultureInfo.InvariantCulture, DbConnectionString, id);
			var connection = this.CreateDbInternal(connectionString, false);
			connection.CreateDatabase(connection.MappingSource.GetModel(typeof(T)));

			var context = new DataContext(connection);
			var dbProps = new DatabaseInfo();
			dbProps.ActivatedUser = userName;
			dbProps.InitializeStatus = InitializeStatus.ReadyForFirstTime;
			dbProps.Creation = DateTime.Now;
			dbProps.PasswordHash = this.HashPassword(password);
			dbProps.Version = this.GetSchemaInternal();
			dbProps.AppVersion = this.GetAppVersion();

			context.DatabaseInfos.InsertOnSubmit(dbProps);
			context.SubmitChanges(false);
		}

		public void CreateAndLoginDatabaseFromData(int id, String exportData, out String userName)
		{
			if (id < 0)
				throw new ArgumentOutOfRangeException(nameof(id));

			this.Disconnect();
			var connectionString = String.Format(CultureInfo.InvariantCulture, DbConnectionString, id);

			// Before we can import non meta data we need to create the apps tables. This should however not be done using the context 
			// we are about to import into as this would also affect any previous apps tables structures.
			var systemDataConnection = this.CreateDbInternal(connectionString, false);
			systemDataConnection.CreateDatabase(systemDataConnection.MappingSource.GetModel(typeof(T)));

			var contextWithSystemData = this.OnCreateDataContext(systemDataConnection);

			// First import ONLY the meta data, we need this if we added new custom field or enumeration values since those tables
			// are created during the import of non meta data.
			DatabaseController<T>.ImportData(contextWithSystemData, exportData, MetaDataTableFilter);

			// The connection we will use to import non meta data into :
			DbInternal connection = this.CreateDbInternal(connectionString, true);
			// This connection was built with system data, so its mapping already holds the custom
			// fields and enumerations imported just before. RecreateAppsTables and the second
			// import depend on that.
			var context = this.OnCreateDataContext(connection);

			context.RecreateAppsTables();

			// Actually perform the import actual data:
			DatabaseController<T>.ImportData(context, exportData, NonMetaDataTableFilter);

			this.Connect(id, connection);

			context = this.CreateDataContext();
			// note: The returned user may be different than the user passed into this function, this
			// happens if the database that is restored has a different user
			var dbProps = context.DatabaseInfos.First();
			// First throws if the imported data held no DatabaseInfo row. A differing schema
			// version is logged and overwritten with the current one, so a later Login accepts
			// this database instead of recreating it.
			if (!this.MatchesSchema(dbProps.Version))
			{
				_logger.Warning(Framework.Properties.Resources.ImportedSchemaVersionDoesntMatch, dbProps.Version, this.GetSchemaInternal());
				context.DatabaseInfos.Attach(dbProps);
				dbProps.Version = this.GetSchemaInternal();
				context.SubmitChanges(false);
			}

			userName = dbProps.ActivatedUser;
		}

		/// <summary>
		/// Splits the import into two passes: CustomField and CustomEnumeration rows first, every
		/// other table second. The two filters are exact complements, so each table is imported
		/// once.
		/// </summary>
		private static bool MetaDataTableFilter(Type type)
		{
			return type == typeof(CustomField) || type == typeof(CustomEnumeration);
		}

		private static bool NonMetaDataTableFilter(Type type)
		{
			return !MetaDataTableFilter(type);
		}

		public Boolean Login(int id, String userName, String password)
		{
			if (id < 0)
				throw new ArgumentOutOfRangeException(nameof(id));

			this.Disconnect();

			var connectionString = String.Format(CultureInfo.InvariantCulture, DbConnectionString, id);
			var connection = this.CreateDbInternal(connectionString, false);
			// This first read uses a mapping without system data and takes only the version and
			// hash of the row whose ActivatedUser equals userName. Disconnect then disposes the
			// factory before the result is checked.
			var databaseInfos = this.OnCreateDataContext(connection).DatabaseInfos.Where(x => x.ActivatedUser == userName);
			var databaseInfo = databaseInfos.Select(x => new { x.Version, x.PasswordHash }).FirstOrDefault();
			this.Disconnect();

			// Fails when no row matches the user name or when the stored hash differs from the
			// hash of the given password.
			if (databaseInfo == null || databaseInfo.PasswordHash != this.HashPassword(password))
				return false;

			//check database scema version and recreate if schema missmatch
			if (!this.MatchesSchema(databaseInfo.Version))
			{
				// The database was initialized but using an older schema,
				// kill it and recreate it. It's not supported to migrate databases
				// at this time.
				this.CreateDatabaseForUser(id, userName, password);
				// The recreated database carries the current schema version, so this second call
				// passes the schema check and connects.
				return this.Login(id, userName, password);
			}

			connection = this.CreateDbInternal(connectionString, true);
			this.Connect(id, connection);
			return true;
		}

		/// <summary>
		/// Sets a new password without checking the old one. It connects with a plain mapping and
		/// rewrites the hash. Then it either disconnects or, with keepLoggedIn, reconnects with
		/// system data through ReloadMetaModel.
		/// </summary>
		public Boolean ForceChangePassword(int id, String newPassword, Boolean keepLoggedIn=false)
		{
			var connectionString = String.Format(CultureInfo.InvariantCulture, DbConnectionString, id);
			var connection = this.CreateDbInternal(connectionString, false);
			this.Connect(id, connection);
			this.ChangePassword(newPassword);

			if (!keepLoggedIn)
				this.Disconnect();
			else
				this.ReloadMetaModel();

			return true;
		}

		public void DeleteDatabase(int id)
		{
			if (id < 0)
				throw new ArgumentOutOfRangeException(nameof(id));

			if (this.ConnectedDatabaseId == id)
				this.Disconnect();

			// The call waits synchronously on the async delete. Any exception is logged as
			// permanent and not rethrown, so the caller gets no sign of failure.
			try
			{
				var fileName = String.Format(CultureInfo.InvariantCulture, DbFileName, id);
				DataSourceHelper.Instance.DeleteFileAsync(fileName).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				_logger.HandleException(Utility.ExceptionType.Permanent, ex);
			}
		}

		/// <summary>
		/// Kept here as well as on the factory, so a factory created later by CreateDbInternal
		/// starts with the same setting.
		/// </summary>
		public Boolean TraceFlag
		{
			get { return _traceFlag; }
			set
			{
				_traceFlag = value;

				if (_factory != null)
					_factory.TraceFlag = _traceFlag;
			}
		}

		public void ChangePassword(String newPassword)
		{
			if (this.ConnectedDatabaseId < 0)
				throw new InvalidOperationException();

			var context = this.CreateDataContext();

			// we cannot update connection properties in our initializeStatus class as this is the only class which containes that data
			var dbProperties = context.DatabaseInfos.FirstOrDefault();

			// Only the first DatabaseInfos row gets the new hash.
			context.DatabaseInfos.Attach(dbProperties);
			dbProperties.PasswordHash = this.HashPassword(newPassword);
			context.SubmitChanges(false);
		}

		/// <summary>
		/// Also clears QueryCache; calling this while disconnected resets the same state again.
		/// </summary>
		public void Disconnect()
		{
			this.ConnectedDatabaseId = -1;
			_dbInternal = null;

			if (_factory != null)
			{
				_factory.Dispose();
				_factory = null;
			}

			QueryCache.Clear();
		}

		/// <summary>
		/// Rebuilds the connection for the same file and id with system data, so custom fields or
		/// enumerations added since connecting enter the mapping. It does nothing while
		/// disconnected.
		/// </summary>
		public void ReloadMetaModel()
		{
			if (_dbInternal != null)
				this.Connect(this.ConnectedDatabaseId, this.CreateDbInternal(_dbInternal.ConnectionString, true));
		}

		public String ExportData()
		{
			var bytes = this.ExportDataAsBytes();
			return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
		}


		/// <summary>
		/// The XmlWriter is disposed before ToArray, so all of its indented output has reached the
		/// memory stream. Throws InvalidOperationException while disconnected.
		/// </summary>
		public byte[] ExportDataAsBytes()
		{
			if (this.ConnectedDatabaseId < 0)
				throw new InvalidOperationException();

			var context = this.CreateDataContext();
			using (var memoryStream = new MemoryStream())
			{
				using (var xmlWriter = XmlWriter.Create(memoryStream, new XmlWriterSettings { Indent = true }))
				{
					context.ExportData(xmlWriter);
					xmlWriter.Flush();
				}
				return memoryStream.ToArray();
			}
		}

		DataContext IDataContextProvider.CreateDataContext()
		{
			return this.CreateDataContext();
		}

		/// <summary>
		/// Null unless the app's data context holds the framework's tables.
		/// </summary>
		WelriVio.AppData.Model.FwDataContext WelriVio.AppData.Model.IDataContextProvider.CreateDataContext()
		{
			return this.CreateDataContext() as WelriVio.AppData.Model.FwDataContext;
		}

		public IMetaModel GetMetaModel()
		{
			if (_dbInternal == null)
				return null;

			return _dbInternal.MappingSource.GetModel(typeof(T));
		}

		/// <summary>
		/// Returns null while disconnected, as GetMetaModel does, so callers must check the result.
		/// </summary>
		public T CreateDataContext()
		{
			if (_dbInternal == null)
				return default(T);

			return this.OnCreateDataContext(_dbInternal);
		}

		protected abstract T OnCreateDataContext(DbInternal dbInternal);

		protected abstract String GetAppVersion();
		protected abstract String GetSchemaVersion();

		/// <summary>
		/// With includeSystemData, a first DbInternal with a plain mapping reads the custom fields,
		/// enumerations and relations from the database. A second DbInternal, whose mapping is
		/// built from them, is returned. That path needs the tables to exist already.
		/// </summary>
		private DbInternal CreateDbInternal(String connectionString, bool includeSystemData)
		{
			if (_factory == null)
			{
				_factory = DbProviderFactory.Create(DllPath, _logger);

				if (_factory == null)
					throw new InvalidOperationException(String.Format("Unable to load dll {0}", DllPath));

				_factory.TraceFlag = this.TraceFlag;
			}

			var enumAttributeClassType = this.GetEnumAttributeClassType();
			var attributeMappingSource = new AttributeMappingSource(null, _logger, enumAttributeClassType, _modelDisplayNameProvider);
			var dbInternal = new DbInternal(_factory, connectionString, attributeMappingSource, _logger);

			if (includeSystemData)
			{
				var dataContext = this.OnCreateDataContext(dbInternal);
				var customFields = dataContext.CustomFields.ToArray();
				var customEnumerations = dataContext.CustomEnumerations.ToArray();
				var customRelations = dataContext.CustomRelations.ToArray();

				var mappingSource = new AttributeMappingSource(SystemData.Create(customEnumerations, customFields, customRelations, _logger), _logger, enumAttributeClassType, _modelDisplayNameProvider);
				dbInternal = new DbInternal(_factory, connectionString, mappingSource, _logger);
			}

			return dbInternal;
		}

		private void Connect(int dbId, DbInternal dbInternal)
		{
			this.ConnectedDatabaseId = dbId;
			_dbInternal = dbInternal;
		}

		private Boolean MatchesSchema(String dbSchemaVersion)
		{
			return String.Equals(this.GetSchemaInternal(), dbSchemaVersion, StringComparison.Ordinal);
		}

		private static void ImportData(DataContextBase ctx, String xmlData, System.Predicate<System.Type> tableFilter)
		{
			// The local is set to null once XmlReader.Create succeeds, so the finally disposes the
			// StringReader only if creating the reader throws. Changes are submitted after the
			// reader is closed.
			StringReader stringReader = null;
			try
			{
				stringReader = new StringReader(xmlData);
				using (var reader = XmlReader.Create(stringReader))
				{
					stringReader = null;
					ctx.ImportData(reader, tableFilter);
				}
			}
			finally
			{
				if (stringReader != null)
					stringReader.Dispose();
			}
			ctx.SubmitChanges(false);
		}

		protected virtual Type GetEnumAttributeClassType()
		{
			return null;
		}

		/// <summary>
		/// The same hash is used when creating a database, changing a password and checking a
		/// login, so an override changes all three together.
		/// </summary>
		protected virtual String HashPassword(String password)
		{
			return PlatformServices.HashPassword(password);
		}

		/// <summary>
		/// The number 6 is prefixed to the subclass version, so a GetSchemaVersion of "3" gives
		/// "6.3". MatchesSchema compares this ordinally, so any difference counts as a mismatch.
		/// </summary>
		private String GetSchemaInternal()
		{
			var dataSchemaVersion = 6;
			return dataSchemaVersion.ToString() + "." + this.GetSchemaVersion();
		}
	}
}
