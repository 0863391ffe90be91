/*
 * Typed builder for SQLite connection strings that keeps six keys in private fields and mirrors
 * each change into the base key/value store through SetValue. Text input flows through the
 * overrides: NormaliseKey maps any casing to the canonical key, NormaliseValue validates and
 * reformats a value, and SetMember parses it into the typed property, whose setter writes it back.
 * Property setters store what they are given, while the text path applies the Min/Max bounds.
 */
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelriVio.Database.SQLite
{
   internal class SQLiteConnectionStringBuilder : DbConnectionStringBuilder
   {
      private const CacheMode DefaultCache = CacheMode.Shared;
      /// <summary>
      /// Each Default/Min/Max group bounds one key in the Validate calls of NormaliseValue and
      /// SetMember; Cache has only a default and Data Source none.
      /// </summary>
      private const int DefaultConnectTimeout = 15;

      private const int MinConnectTimeout = 1;

      private const int MaxConnectTimeout = 300;

      private const double DefaultBusyTimeout = 0.1;

      private const double MinBusyTimeout = 0.01;

      private const double MaxBusyTimeout = 30;

      private const int DefaultMaxPoolSize = 10;

      private const int MinMaxPoolSize = 1;

      private const int MaxMaxPoolSize = 100;

      private const int DefaultTransactionTimeout = 5;

      private const int MinTransactionTimeout = 1;

      private const int MaxTransactionTimeout = 300;

      /// <summary>
      /// The key constants are declared below, but as const values they are already fixed when this
      /// array is built; the order here is the order AllNormalisedKeys yields them in.
      /// </summary>
      private static readonly IEnumerable<string> SQLiteKeys = new[]
      {
         DataSourceKey, ConnectTimeoutKey, CacheKey, 
         BusyTimeoutKey, MaxPoolSizeKey,
         TransactionTimeoutKey
      };

      private const string DataSourceKey = "Data Source";

      private const string ConnectTimeoutKey = "Connect Timeout";

      private const string CacheKey = "Cache";

      private const string BusyTimeoutKey = "Busy Timeout";

      private const string MaxPoolSizeKey = "Max Pool Size";

      private const string TransactionTimeoutKey = "Transaction Timeout";

      /// <summary>
      /// Null until a Data Source is set; never a rooted path, as the setter rejects those.
      /// </summary>
      private string m_dataSource;

      private CacheMode m_cache;

      private int m_connectTimeout;

      private double m_busyTimeout;

      private int m_maxPoolSize;

      private int m_transactionTimeout;

      /// <summary>
      /// Defaults go into the fields only and SetValue is not called; because setters skip
      /// unchanged values, assigning ConnectTimeout = 15 on a new builder writes nothing to the
      /// store either.
      /// </summary>
      internal SQLiteConnectionStringBuilder()
      {
         m_cache = DefaultCache;
         m_busyTimeout = DefaultBusyTimeout;
         m_connectTimeout = DefaultConnectTimeout;
         m_maxPoolSize = DefaultMaxPoolSize;
         m_transactionTimeout = DefaultTransactionTimeout;
      }

      #region Member properties

      public override bool RequiresPassword()
      {
         return false;
      }

      public string DataSource
      {
         get { return m_dataSource; }
         set
         {
            // Only relative paths pass: "app.db" is kept, "/data/app.db" throws
            // ArgumentOutOfRangeException, and null is accepted.
            if ((value != null) && Path.IsPathRooted(value))
               throw new ArgumentOutOfRangeException("value");
            // Ordinal, so a change in letter case alone counts as a new value and is written.
            if (!string.Equals(value, m_dataSource, StringComparison.Ordinal))
            {
               m_dataSource = value;
               SetValue(DataSourceKey, value);
            }
         }
      }

      public CacheMode Cache
      {
         get { return m_cache; }
         set
         {
            if (m_cache != value)
            {
               m_cache = value;
               // NormaliseEnum with the same default as NormaliseValue uses, so the store holds
               // the same text form either way a Cache value arrives.
               SetValue(CacheKey, NormaliseEnum(value, DefaultCache));
            }
         }
      }

      public int ConnectTimeout
      {
         get { return m_connectTimeout; }
         set
         {
            if (m_connectTimeout != value)
            {
               m_connectTimeout = value;
               SetValue(ConnectTimeoutKey, NormaliseInt(value, DefaultConnectTimeout));
            }
         }
      }

      public double BusyTimeout
      {
         get { return m_busyTimeout; }
         set
         {
            if (m_busyTimeout != value)
            {
               m_busyTimeout = value;
               SetValue(BusyTimeoutKey, NormaliseDouble(value, DefaultBusyTimeout));
            }
         }
      }

      public int MaxPoolSize
      {
         get { return m_maxPoolSize; }
         set
         {
            if (m_maxPoolSize != value)
            {
               m_maxPoolSize = value;
               SetValue(MaxPoolSizeKey, NormaliseInt(value, DefaultMaxPoolSize));
            }
         }
      }

      public int TransactionTimeout
      {
         get { return m_transactionTimeout; }
         set
         {
            if (m_transactionTimeout != value)
            {
               m_transactionTimeout = value;
               SetValue(TransactionTimeoutKey, NormaliseInt(value, DefaultTransactionTimeout));
            }
         }
      }

      protected override IEnumerable<string> AllNormalisedKeys
      {
         // SQLite keys come first, then whatever the base reports.
         get { return SQLiteKeys.Concat(base.AllNormalisedKeys); }
      }

      #endregion

      #region Normalise/Validate methods

      /// <summary>
      /// Case-insensitive lookup returning the canonical spelling, e.g. "data SOURCE" becomes "Data
      /// Source"; unmatched keys go to the base.
      /// </summary>
      protected override string NormaliseKey(string key)
      {
         foreach (var sqliteKey in SQLiteKeys)
         {
            if (string.Equals(key, sqliteKey, StringComparison.OrdinalIgnoreCase))
               return sqliteKey;
         }
         return base.NormaliseKey(key);
      }

      /// <summary>
      /// Each branch validates first with the key's range and default, then formats the result, so
      /// a Connect Timeout value is checked against 1 to 300 before being turned back into text.
      /// </summary>
      protected override string NormaliseValue(string key, string value)
      {
         if (string.Equals(key, DataSourceKey, StringComparison.OrdinalIgnoreCase))
            return DataSourceHelper.Instance.Normalise(value);
         if (string.Equals(key, CacheKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseEnum(ValidateEnum(value, DefaultCache), DefaultCache);
         if (string.Equals(key, ConnectTimeoutKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseInt(ValidateInt(value, MinConnectTimeout, MaxConnectTimeout, DefaultConnectTimeout), DefaultConnectTimeout);
         if (string.Equals(key, BusyTimeoutKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseDouble(ValidateDouble(value, MinBusyTimeout, MaxBusyTimeout, DefaultBusyTimeout), DefaultBusyTimeout);
         if (string.Equals(key, MaxPoolSizeKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseInt(ValidateInt(value, MinMaxPoolSize, MaxMaxPoolSize, DefaultMaxPoolSize), DefaultMaxPoolSize);
         if (string.Equals(key, TransactionTimeoutKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseInt(ValidateInt(value, MinTransactionTimeout, MaxTransactionTimeout, DefaultTransactionTimeout), DefaultTransactionTimeout);
         return base.NormaliseValue(key, value);
      }

      /// <summary>
      /// Called with raw text; each branch parses with the same Validate call as NormaliseValue and
      /// assigns the property, so the field and the store change together. A rooted Data Source
      /// still throws from the DataSource setter after DataSourceHelper normalises it.
      /// </summary>
      protected override void SetMember(string key, string value)
      {
         if (string.Equals(key, DataSourceKey, StringComparison.OrdinalIgnoreCase))
            DataSource = DataSourceHelper.Instance.Normalise(value);
         else if (string.Equals(key, ConnectTimeoutKey, StringComparison.OrdinalIgnoreCase))
            ConnectTimeout = ValidateInt(value, MinConnectTimeout, MaxConnectTimeout, DefaultConnectTimeout);
         else if (string.Equals(key, CacheKey, StringComparison.OrdinalIgnoreCase))
            Cache = ValidateEnum(value, DefaultCache);
         else if (string.Equals(key, BusyTimeoutKey, StringComparison.OrdinalIgnoreCase))
            BusyTimeout = ValidateDouble(value, MinBusyTimeout, MaxBusyTimeout, DefaultBusyTimeout);
         else if (string.Equals(key, MaxPoolSizeKey, StringComparison.OrdinalIgnoreCase))
            MaxPoolSize = ValidateInt(value, MinMaxPoolSize, MaxMaxPoolSize, DefaultMaxPoolSize);
         else if (string.Equals(key, TransactionTimeoutKey, StringComparison.OrdinalIgnoreCase))
            TransactionTimeout = ValidateInt(value, MinTransactionTimeout, MaxTransactionTimeout, DefaultTransactionTimeout);
         else
            base.SetMember(key, value);
      }

      /// <summary>
      /// Only Connect Timeout, Cache, Busy Timeout and Max Pool Size are answered here; Data Source
      /// and Transaction Timeout fall through to base.GetDefault.
      /// </summary>
      protected override string GetDefault(string key)
      {
         if (string.Equals(key, ConnectTimeoutKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseInt(DefaultConnectTimeout);

         if (string.Equals(key, CacheKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseEnum(DefaultCache);

         if (string.Equals(key, BusyTimeoutKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseDouble(DefaultBusyTimeout);
         if (string.Equals(key, MaxPoolSizeKey, StringComparison.OrdinalIgnoreCase))
            return NormaliseInt(DefaultMaxPoolSize);
         return base.GetDefault(key);
      }

      #endregion
   }
}
