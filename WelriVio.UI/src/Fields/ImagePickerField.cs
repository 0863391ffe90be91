/*
 * Restricts a file picker field to common image formats and shows byte-array values as Base64
 * text, with a helper that tells whether a set of extensions names only those formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriVio.UI.Fields
{
    public class ImagePickerField : FilePickerField
    {
        private static readonly string[] ImageFileExtensions = new[] { "png", "jpg", "jpeg", "bmp", "gif", "tif" };

        public ImagePickerField() 
        {
            // A copy is assigned, so changing this field's list cannot alter the shared static
            // array.
            this.FileExtensions = ImageFileExtensions.ToArray();
        }

        public static bool IsJustImageExtensions(IEnumerable<string> extensions)
        {
            if (extensions == null)
            {
                return false;
            }

            // Lowercasing and trimming dots makes ".PNG" and "png" match. Null entries stay null,
            // are never removed, and so make the result false.
            var extensionHash = new HashSet<string>(extensions.Select(x => x?.ToLowerInvariant()?.Trim('.')));
            if (extensionHash.Count == 0)
            {
                return false;
            }

            foreach (var extensionToFind in ImageFileExtensions)
            {
                extensionHash.Remove(extensionToFind);
            }

            return extensionHash.Count == 0;
        }

        public override string FormatValue(object value) 
        {
            if (value != null)
            {
                // Byte arrays become Base64, and any other value is formatted by the base field.
                var bytes = value as byte[];
                if (bytes != null)
                {
                    return Convert.ToBase64String(bytes);
                }
            }

            return base.FormatValue(value);
        }
    }
}
