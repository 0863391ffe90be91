/*
 * Supplies display names for row types, their attributes and enumeration values by looking up keys
 * in the EntityStrings and EnumerationStrings resource sets. When no non-empty string is found, it
 * falls back to the ToTitleCaseSpace form of the name. The static Loc property exposes a shared
 * Properties.Resources instance, and all lookups use Properties.Resources.Culture. Setting
 * testStrings wraps the static manager and both instance managers in TestResourceManager.
 */
using WelriVio.Utility;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;

namespace Weltador.Mobile.MWorkOrder.Localisation
{
    public class LocalisedStrings :Properties.Resources, IModelDisplayNameProvider
    {
        /// <summary>
        /// Read by both constructors; when true, the static manager and both instance resource
        /// managers are replaced by marking wrappers.
        /// </summary>
        private static bool testStrings = false;
        private static readonly Properties.Resources g_res;
        private ResourceManager _entityResourceManager;
        private ResourceManager _enumResourceManager;

        public static Properties.Resources Loc
        {
            get { return g_res; }
        }

        static LocalisedStrings()
        {
            g_res = new Properties.Resources();
            if (testStrings)
            {
                // Overwrites the generated class's cached resourceMan field through reflection, so
                // later reads of Properties.Resources.ResourceManager return the wrapper.
                typeof(Properties.Resources).GetTypeInfo().GetDeclaredField("resourceMan").SetValue(null, new TestResourceManager(Properties.Resources.ResourceManager));
            }
        }

        public LocalisedStrings()
        {
            _entityResourceManager = new ResourceManager("Weltador.Mobile.MWorkOrder.Localisation.Model.EntityStrings", typeof(LocalisedStrings).GetTypeInfo().Assembly);
            _enumResourceManager = new ResourceManager("Weltador.Mobile.MWorkOrder.Localisation.Model.EnumerationStrings", typeof(LocalisedStrings).GetTypeInfo().Assembly);

            if (testStrings)
            {
                _entityResourceManager = new TestResourceManager(_entityResourceManager);
                _enumResourceManager = new TestResourceManager(_enumResourceManager);
            }
        }

        public string GetEntityDisplayName(Type rowType)
        {
            // The trimmed name serves as both the resource key and the fallback text.
            var name = rowType.Name.RemoveSuffix("Row");

            // When Culture is null, ResourceManager uses the current UI culture.
            string entityDisplayName = _entityResourceManager.GetString(name, Properties.Resources.Culture);

            if (!String.IsNullOrEmpty(entityDisplayName))
                return entityDisplayName;
            else
                return name.ToTitleCaseSpace();
        }

        public string GetEntityAttributeDisplayName(Type rowType, string attribute)
        {
            var name = rowType.Name.RemoveSuffix("Row");

            // The key joins the trimmed type name and the attribute with an underscore; for
            // example, Job and Status give Job_Status.
            var key = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1}", name, attribute);
            string attribteDisplayName = _entityResourceManager.GetString(key, Properties.Resources.Culture);

            if (!String.IsNullOrEmpty(attribteDisplayName))
                return attribteDisplayName;
            else
                return attribute.ToTitleCaseSpace();
        }

        public string GetEnumerationDisplayName(Type enumType, object value)
        {
            // The enum type name is used untrimmed, and the value is formatted with the invariant
            // culture, so value Open of type JobState gives the key JobState_Open.
            var key = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}_{1}", enumType.Name, value);
            string enumerationDisplayName = _enumResourceManager.GetString(key, Properties.Resources.Culture);

            if (!String.IsNullOrEmpty(enumerationDisplayName))
                return enumerationDisplayName;
            else
                return value.ToString().ToTitleCaseSpace();
        }

        public bool TryGetEntityDisplayName(Type rowType, out string displayName)
        {
            displayName = null;
            displayName = GetEntityDisplayName(rowType);
            // Any non-empty result counts as success, including the fallback text, so this returns
            // false only when the fallback itself is empty.
            return !String.IsNullOrEmpty(displayName);
        }

        public bool TryGetEntityAttributeDisplayName(Type rowType, string attribute, out string displayName)
        {
            displayName = null;
            displayName = GetEntityAttributeDisplayName(rowType, attribute);
            return !String.IsNullOrEmpty(displayName);
        }

        public bool TryGetEnumerationDisplayName(Type enumType, object value, out string displayName)
        {
            displayName = null;
            displayName = GetEnumerationDisplayName(enumType, value);
            return !String.IsNullOrEmpty(displayName);
        }
    }
}
