using WelriVio.UI.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Fields
{
    public class MediaPickerField : FilePickerField
    {
        public MediaPickerField()
        {
            // A copy of the shared array is taken, so changing this field's extensions cannot
            // alter ImageFileExtensions.
            FileExtensions = ImageFileExtensions.ToArray();
        }

        public static bool IsJustImageExtensions(IEnumerable<string> extensions)
        {
            if (extensions == null)
            {
                return false;
            }
            // Comparison ignores case and leading or trailing dots; for example "JPG" and ".png"
            // both count as image extensions.
            var exts = new HashSet<string>(extensions.Select(x => x?.ToLowerInvariant()?.Trim('.')));
            // An empty list returns false, not true.
            if (exts.Count == 0)
            {
                return false;
            }
            foreach (var ext in ImageFileExtensions)
            {
                exts.Remove(ext);
            }
            return exts.Count == 0;
        }

        /// <summary>
        /// Returns true when at least one image or one video extension is present, not only when
        /// both are.
        /// </summary>
        public static bool ContainsImageAndVideoExtensions(IEnumerable<string> extensions)
        {
            if (extensions == null)
            {
                return false;
            }
            var exts = new HashSet<string>(extensions.Select(x => x?.ToLowerInvariant()?.Trim('.')));
            // if it contains any image extensions
            if (ImageFileExtensions.Any(x => exts.Contains(x)))
            {
                return true;
            }
            // or if it contains any video extensions
            if (VideoFileExtensions.Any(x => exts.Contains(x)))
            {
                return true;
            }
            return false;
        }
        // ********** overrides FormatValue, Field begin **********
        /// <summary>
        /// <inheritdoc cref="Field.FormatValue"/>
        /// 
        /// The MediaPickerField will return a byte array value as a Base64 string.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string FormatValue(object value)
        {
            // Byte arrays are shown as Base64; for example bytes 1, 2, 3 give "AQID".
            if (value is byte[] byteArrayValue)
            {
                return Convert.ToBase64String(byteArrayValue);
            }
            return base.FormatValue(value);
        }
        // ********** overrides FormatValue, Field end **********
    }
}
