namespace Weltador.Mobile.MWorkOrder.Core.Utility
{
    using System.Collections.Generic;
    using System.Net;
    using Weltador.Mobile.MWorkOrder.Data;
    using WelriVio.Utility;

    public static class MobileIntegrations
    {
        // NormaliseParameters will add an underscored name to the dictionary if it
        // doesn't already exist. The reason for doing this is to allow parameters in
        // the form '{snakeCase}' or '{SNAKE_CASE}' to be replaced for any code that
        // uses either style. Since this is being done behind the scenes, we are not
        // polluting our variable naming conventions.
        public static IDictionary<string, string> NormaliseParameters(IDictionary<string, object> parameters)
        {
            var normalized = new Dictionary<string, string>();

            foreach (var keyValue in parameters)
            {
                var value = keyValue.Value == null ? string.Empty : keyValue.Value.ToString();
                // Null becomes empty, and every value is URL-encoded before substitution, so a
                // space becomes '+'.
                value = WebUtility.UrlEncode(value);

                var key = keyValue.Key;
                // An explicit key always overwrites. A derived underscored key never replaces an
                // existing entry, so explicit keys win whatever their order.
                normalized[key] = value;

                var underscoredKey = key.ToUpperCaseUnderscore();
                if (!normalized.ContainsKey(underscoredKey))
                {
                    normalized[underscoredKey] = value;
                }
            }

            return normalized;
        }

        public static string GetParameterizedUrl(this MobileIntegrationRow integration, IDictionary<string, object> parameters)
        {
            // Placeholders in Url with no matching parameter are replaced by empty text.
            return integration.Url.ReplaceParameters(NormaliseParameters(parameters));
        }
    }
}
