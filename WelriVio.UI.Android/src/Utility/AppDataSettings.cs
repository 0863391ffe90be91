/*
 * Keeps name/value string settings in settings.xml in the app's files folder. The instances all
 * share one static dictionary, loaded on first use. A sub group only adds a path prefix to the
 * names. Every Set rewrites the whole file under a shared lock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace WelriVio.Utility
{
    /// <summary>
    /// The app's settings, kept in the app's files folder; a sub group's names are prefixed with
    /// its path ("Accounts/1/ServiceUrl").
    /// </summary>
    public class AppDataSettings : ISettings
    {
        private const string FileName = "settings.xml";
        private static readonly object Gate = new object();
        /// <summary>
        /// Shared by the root and all sub groups; it is null until Values first loads it.
        /// </summary>
        private static Dictionary<string, string> _values;
        private static AppDataSettings _current;
        private readonly string _prefix;

        private AppDataSettings(string prefix)
        {
            _prefix = prefix;
        }

        public static AppDataSettings Current => _current ?? (_current = new AppDataSettings(string.Empty));

        private static string FilePath => Path.Combine(Application.Context.FilesDir.AbsolutePath, FileName);

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    // The file's "setting" elements become name/value pairs, keyed by their name
                    // attribute; a missing file starts an empty dictionary.
                    _values = File.Exists(FilePath)
                        ? XDocument.Load(FilePath).Root.Elements("setting").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        IParameters IParameters.GetSubGroup(string path) => GetSubGroup(path);

        public ISettings GetSubGroup(string path)
        {
            // TrimEnd makes "Accounts/1" and "Accounts/1/" the same prefix, and nested groups
            // chain: GetSubGroup("Accounts/1").GetSubGroup("Mail") gives "Accounts/1/Mail/".
            return string.IsNullOrEmpty(path) ? this : new AppDataSettings(_prefix + path.TrimEnd('/') + "/");
        }

        public string Get(string name)
        {
            lock (Gate)
                return Values.TryGetValue(_prefix + name, out var value) ? value : null;
        }

        public void Set(string name, string value)
        {
            lock (Gate)
            {
                // A null value removes the setting, so a later Get returns null.
                if (value == null)
                    Values.Remove(_prefix + name);
                else
                    Values[_prefix + name] = value;
                // Writes out all settings, from the root and from every sub group, not only the
                // one changed.
                new XDocument(new XElement("settings", Values.Select(v => new XElement("setting", new XAttribute("name", v.Key), v.Value)))).Save(FilePath);
            }
        }
    }
}
