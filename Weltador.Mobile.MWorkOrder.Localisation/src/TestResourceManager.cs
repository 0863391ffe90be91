/*
 * Wraps another ResourceManager so that each string it finds is returned passed through
 * ToUpperCaseUnderscore and enclosed in square brackets.
 */
using System.Globalization;
using System.Resources;
using System.Text;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.Localisation
{
    class TestResourceManager : ResourceManager
    {
        private ResourceManager _parent;

        public TestResourceManager(ResourceManager parent)
            : base(typeof(TestResourceManager))
        {
            _parent = parent;
        }

        public override string GetString(string name, CultureInfo culture)
        {
            var result = _parent.GetString(name, culture);
            // A missing key stays null, so callers still apply their own fallback.
            if (result == null)
                return result;

            return "[" + result.ToUpperCaseUnderscore() + "]";
        }
    }
}
