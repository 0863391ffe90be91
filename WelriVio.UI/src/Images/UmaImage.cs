/*
 * Holds an image embedded as a resource in an assembly, with an optional single colour to draw it
 * in. FileStream opens the raw resource. GetSvgData parses it as SVG once and caches the result,
 * including the null result for a missing resource. ParseSvg takes the size from the width and
 * height attributes or else the viewBox, and turns each path element into an SvgPath through
 * ParseLength and ParseColor. Unreadable colours and stroke widths are recorded on the SvgData and
 * do not throw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using WelriVio.Utility;

namespace WelriVio.UI.Images
{
    /// <summary>
    /// An image held as an embedded resource, SVG or raster, optionally to be drawn in one colour.
    /// </summary>
    public sealed class UmaImage
    {
        private readonly Assembly _assembly;
        private SvgData _svgData;
        /// <summary>
        /// Kept apart from _svgData so that a missing resource, cached as null, is not looked up
        /// again on every call.
        /// </summary>
        private bool _svgDataRead;

        public UmaImage(Assembly assembly, string resourceName, UmaColor? color = null)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
            ResourceName = resourceName ?? throw new ArgumentNullException(nameof(resourceName));
            Color = color;
        }

        public string ResourceName { get; }

        /// <summary>
        /// The colour to draw the image in, or null for the colours of the image itself.
        /// </summary>
        public UmaColor? Color { get; }

        public UmaImage NewWithColor(UmaColor color)
        {
            return new UmaImage(_assembly, ResourceName, color);
        }

        /// <summary>
        /// Opens the image's resource; throws FileNotFoundException when it is missing.
        /// </summary>
        public Stream FileStream()
        {
            var stream = _assembly.GetManifestResourceStream(ResourceName);
            if (stream == null)
            {
                throw new FileNotFoundException("The image resource '" + ResourceName + "' is missing.", ResourceName);
            }

            return stream;
        }

        /// <summary>
        /// The paths and size of an SVG image, read once; null when the resource is missing.
        /// Attribute values that cannot be read are listed in the result's Exceptions.
        /// </summary>
        public SvgData GetSvgData()
        {
            if (!_svgDataRead)
            {
                using (var stream = _assembly.GetManifestResourceStream(ResourceName))
                {
                    // Unlike FileStream, a missing resource gives null here rather than an
                    // exception.
                    _svgData = stream == null ? null : ParseSvg(stream);
                }

                _svgDataRead = true;
            }

            return _svgData;
        }

        private static SvgData ParseSvg(Stream stream)
        {
            var document = XDocument.Load(stream);
            var root = document.Root;
            var data = new SvgData();
            // A viewBox lists min-x, min-y, width and height, split on spaces or commas. For
            // example, "0 0 24 24" gives four entries, and entry 2 supplies a width of 24.
            var viewBox = ((string)root.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // The viewBox is used only when the width attribute is absent or unreadable and the
            // viewBox has exactly four entries.
            data.Width = ParseLength((string)root.Attribute("width")) ?? (viewBox?.Length == 4 ? ParseLength(viewBox[2]) : null);
            data.Height = ParseLength((string)root.Attribute("height")) ?? (viewBox?.Length == 4 ? ParseLength(viewBox[3]) : null);

            // Elements are matched by local name, so paths inside groups or in the SVG namespace
            // are found. Elements with other names are not read.
            foreach (var element in root.Descendants().Where(x => x.Name.LocalName == "path"))
            {
                // A missing fill becomes opaque black and a missing or unreadable opacity becomes
                // 1. A missing stroke stays null, while "none" gives a transparent colour.
                var path = new SvgPath
                {
                    Data = (string)element.Attribute("d") ?? string.Empty,
                    FillColor = ParseColor(data, (string)element.Attribute("fill")) ?? UmaColor.FromArgb(255, 0, 0, 0),
                    Opacity = ParseLength((string)element.Attribute("opacity")) ?? 1,
                    StrokeColor = ParseColor(data, (string)element.Attribute("stroke")),
                };

                var strokeWidth = (string)element.Attribute("stroke-width");
                // An absent stroke-width stays null silently. Only a present but unreadable one is
                // recorded as an exception.
                if (strokeWidth != null)
                {
                    path.StrokeWidth = ParseLength(strokeWidth);
                    if (path.StrokeWidth == null)
                    {
                        data.AddException(ExceptionType.StrokeWidthConversion, strokeWidth);
                    }
                }

                data.Paths.Add(path);
            }

            return data;
        }

        private static double? ParseLength(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            text = text.Trim();
            // For example, " 12.5px " becomes "12.5" and then 12.5. Other units such as "em" or
            // "%" fail to parse and give null.
            if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - 2);
            }

            // The invariant culture makes "1.5" parse the same way whatever the current locale is.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : (double?)null;
        }

        /// <summary>
        /// Reads "#rgb" or "#rrggbb"; "none" is transparent and a missing value is null.
        /// </summary>
        private static UmaColor? ParseColor(SvgData data, string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            text = text.Trim();
            if (text == "none")
            {
                return UmaColor.FromArgb(0, 0, 0, 0);
            }

            var hex = text.StartsWith("#", StringComparison.Ordinal) ? text.Substring(1) : null;
            if (hex != null && hex.Length == 3)
            {
                // Each digit of the short form is doubled, so "f0a" becomes "ff00aa".
                hex = string.Concat(hex.Select(x => new string(x, 2)));
            }

            if (hex != null && hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
            {
                // For example, "ff00aa" is 0xFF00AA, and the shifts with byte casts keep the low
                // eight bits of each channel: 255, 0, 170.
                return UmaColor.FromArgb(255, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }

            // Any other text, such as "red" or "rgb(...)", lands here and gives null, so the
            // caller's default applies.
            data.AddException(ExceptionType.ColorFromHex, text);
            return null;
        }
    }
}
