/*
 * Thin helpers over the OData library's V4 literal conversion. They also replace $[name]
 * placeholders in text with literals built from values the caller supplies.
 */
using Microsoft.OData;

using System;
using System.Text.RegularExpressions;

namespace WelriVio.Metadata.OData
{
   public static class ODataUtils
   {
      /// <summary>
      /// Parses OData literal
      /// </summary>
      public static object ConvertFromUriLiteral(string value)
      {
         var result = ODataUriUtils.ConvertFromUriLiteral(value, ODataVersion.V4);
         // Single-precision results are widened to double so callers handle only one
         // floating-point type.
         if (result is float f)
            result = (double)f;
         return result;
      }

      public static string ConvertToUriLiteral(object value)
      {
         return ODataUriUtils.ConvertToUriLiteral(value, ODataVersion.V4);
      }

      public static readonly Regex ODataParamsParamRegex = new Regex(@"\$\[([.A-Za-z0-9_]+)\]", RegexOptions.None, TimeSpan.FromSeconds(10));

      public static string ReplaceParams(string text, Func<string, object> valueProvider)
      {
         if (text == null)
            return null;
         if (valueProvider == null)
            throw new ArgumentNullException(nameof(valueProvider));

         // Each match's captured name goes to the provider, and the result is written as a V4
         // literal. For "Id eq $[Order.Id]" with a provider returning 5, the text becomes "Id eq
         // 5".
         MatchEvaluator eval = new MatchEvaluator((Match match) =>
         {
            var name = match.Groups[1].Value;
            var value = valueProvider(name);
            return ConvertToUriLiteral(value);
         });
         return ODataParamsParamRegex.Replace(text, eval);
      }
   }
}
