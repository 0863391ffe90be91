/*
 * Splits a resource path into segments with the OData library's path parser and wraps each one in
 * ODataResourcePathSegment, which extracts its name and key values. The path is prefixed with the
 * "odata:" scheme so it forms an absolute URI, and segments are taken relative to the bare base
 * URI.
 */
using Microsoft.OData.UriParser;

using System;
using System.Collections.Generic;

namespace WelriVio.Metadata.OData
{
   /// <summary>
   /// Describes path of resource resolved from  OData URL in format "[ProjectionName]/[EntityName](key)/[Column name]"
   /// </summary>
   public sealed class ODataResourcePath
   {
      public IReadOnlyList<ODataResourcePathSegment> Segments { get; }

      public ODataResourcePath(string resourcePath)
      {
         var baseUri = new Uri("odata:");
         var uri = new Uri(@"odata:" + resourcePath);
         var pathParser = new UriPathParser(new ODataUriParserSettings());
         var segments = pathParser.ParsePathIntoSegments(uri, baseUri);
         var list = new List<ODataResourcePathSegment>();
         foreach (var seg in segments)
         {
            var segment = new ODataResourcePathSegment(seg);
            list.Add(segment);
         }
         Segments = list;
      }
   }
}
