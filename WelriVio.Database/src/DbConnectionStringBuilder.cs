/*
 * Connection string text goes through NormaliseKey and then SetMember, which a provider overrides
 * to validate each value with the Validate helpers and store its normalised text through SetValue.
 * The getter writes only the keys listed in AllNormalisedKeys, in that order. The Normalise
 * helpers that take a default return null for it, and SetValue turns null into removal, which is
 * how default values drop out of the text. Password is the one key the base class handles itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace WelriVio.Database
{
    /// <summary>
    /// Parses and writes "Key=Value;" connection strings. Providers name their keys, validate the
    /// values into typed members and keep the normalised text; a value equal to its default is left
    /// out, so equal settings always give the same connection string.
    /// </summary>
    public abstract class DbConnectionStringBuilder
    {
        private const string PasswordKey = "Password";

        private readonly IDictionary<string, string> m_values;
        /// <summary>
        /// Kept apart from m_values so the getter gives back exactly what was set, including an
        /// empty string, which is not written to the connection string.
        /// </summary>
        private string m_password;

        protected DbConnectionStringBuilder()
        {
            // Case-insensitive, so "password" and "PASSWORD" reach the same entry.
            m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public abstract bool RequiresPassword();

        /// <summary>
        /// Setting it applies each pair in turn; pairs without '=' are ignored.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                var sb = new StringBuilder();
                // Order comes from AllNormalisedKeys, not from the order of setting; a stored key
                // missing from that list is never written.
                foreach (var key in AllNormalisedKeys)
                {
                    string value;
                    if (m_values.TryGetValue(key, out value))
                    {
                        sb.Append(key).Append('=').Append(value).Append(';');
                    }
                }
                return sb.ToString();
            }
            set
            {
                // Values already set are not cleared first: pairs in the new text overwrite them
                // and all other settings stay.
                foreach (var pair in (value ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var separator = pair.IndexOf('=');
                    // Only the first '=' splits, so a value may hold '=' but not ';'; a pair
                    // starting with '=' has no key and is skipped.
                    if (separator > 0)
                    {
                        // Example: " password = a=b " reaches SetMember as key "Password" and
                        // value "a=b".
                        SetMember(NormaliseKey(pair.Substring(0, separator).Trim()), pair.Substring(separator + 1).Trim());
                    }
                }
            }
        }

        public string Password
        {
            get { return m_password; }
            set
            {
                m_password = value;
                // An empty password removes the key, so it is left out of ConnectionString.
                SetValue(PasswordKey, string.IsNullOrEmpty(value) ? null : value);
            }
        }

        /// <summary>
        /// The stored text of a key, or its default when it is not set.
        /// </summary>
        public string this[string key]
        {
            get
            {
                key = NormaliseKey(key);
                string value;
                // An unset key yields GetDefault, so callers see the effective value; for Password
                // that is null.
                return m_values.TryGetValue(key, out value) ? value : GetDefault(key);
            }
        }

        protected virtual IEnumerable<string> AllNormalisedKeys
        {
            // Overrides must list Password too, or a set password is not written by the getter.
            get { return new[] { PasswordKey }; }
        }

        protected virtual string NormaliseKey(string key)
        {
            // Any casing of the password key maps to the one stored name; other keys pass through
            // unchanged here.
            return string.Equals(key, PasswordKey, StringComparison.OrdinalIgnoreCase) ? PasswordKey : key;
        }

        protected virtual string NormaliseValue(string key, string value)
        {
            return value;
        }

        /// <summary>
        /// Keys that no provider knows are dropped.
        /// </summary>
        protected virtual void SetMember(string key, string value)
        {
            if (string.Equals(key, PasswordKey, StringComparison.OrdinalIgnoreCase))
            {
                // Goes through the Password setter so m_password and m_values stay in step.
                Password = NormaliseValue(key, value);
            }
        }

        protected virtual string GetDefault(string key)
        {
            return null;
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        protected void SetValue(string key, string value)
        {
            if (value == null)
            {
                m_values.Remove(key);
            }
            else
            {
                m_values[key] = value;
            }
        }

        protected static string NormaliseInt(int value)
        {
            // Invariant culture keeps the text the same on every device, whatever its regional
            // settings.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        protected static string NormaliseInt(int value, int defaultValue)
        {
            return value == defaultValue ? null : NormaliseInt(value);
        }

        protected static string NormaliseDouble(double value)
        {
            // "R" gives text that parses back to the same double, e.g. 0.1 becomes "0.1".
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        protected static string NormaliseDouble(double value, double defaultValue)
        {
            return value == defaultValue ? null : NormaliseDouble(value);
        }

        protected static string NormaliseEnum<T>(T value) where T : struct
        {
            return value.ToString();
        }

        protected static string NormaliseEnum<T>(T value, T defaultValue) where T : struct
        {
            // Returns null, and so removes the key, when the value equals its default.
            return EqualityComparer<T>.Default.Equals(value, defaultValue) ? null : NormaliseEnum(value);
        }

        /// <summary>
        /// Text that does not parse gives the default; a number out of range is clamped.
        /// </summary>
        protected static int ValidateInt(string value, int minValue, int maxValue, int defaultValue)
        {
            int result;
            // Null, empty or non-numeric text fails to parse; the default is returned as given,
            // without clamping.
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return defaultValue;
            }
            // Example: ValidateInt("500", 1, 100, 10) gives 100, and ValidateInt("abc", 1, 100,
            // 10) gives 10.
            return Math.Min(Math.Max(result, minValue), maxValue);
        }

        protected static double ValidateDouble(string value, double minValue, double maxValue, double defaultValue)
        {
            double result;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return defaultValue;
            }
            return Math.Min(Math.Max(result, minValue), maxValue);
        }

        protected static T ValidateEnum<T>(string value, T defaultValue) where T : struct
        {
            T result;
            // Names match ignoring case; IsDefined rejects a number such as "99" that
            // Enum.TryParse accepts but no member holds.
            return Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result) ? result : defaultValue;
        }
    }
}
