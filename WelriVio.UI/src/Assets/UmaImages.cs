/*
 * Maps short image names to SVG files embedded in this class's own assembly and exposes one static
 * property per icon. Each property passes its name to Retrieve, which builds the full resource
 * name and wraps it in an UmaImage.
 */
using WelriVio.UI.Images;
using WelriVio.Utility;
using System.Reflection;

namespace WelriVio.UI.Assets
{
    public sealed class UmaImages
    {
        /// <summary>
        /// The assembly is taken from the UmaImages type itself, so the SVG files must be embedded
        /// in the assembly that contains this class.
        /// </summary>
        public static UmaImage Retrieve(string name)
        {
            // The embedded resource name must match exactly, e.g. "caret-down" becomes
            // "WelriVio.UI.Assets.caret-down.svg". Each property call creates a new UmaImage,
            // and nothing is cached.
            return new UmaImage(typeof(UmaImages).GetTypeInfo().Assembly, "WelriVio.UI.Assets." + name + ".svg");
        }

        public static UmaImage Alert
            => Retrieve("alert");

        public static UmaImage Attachment
            => Retrieve("attachment");

        public static UmaImage BulletList
            => Retrieve("bullet-list");

        public static UmaImage CaretDown
            => Retrieve("caret-down");

        public static UmaImage CaretLeft
            => Retrieve("caret-left");

        public static UmaImage CaretRight
            => Retrieve("caret-right");

        public static UmaImage CaretUp
            => Retrieve("caret-up");

        public static UmaImage Check
            => Retrieve("check");

        public static UmaImage Cloud
            => Retrieve("cloud");

        public static UmaImage Edit
            => Retrieve("edit");

        public static UmaImage Ellipsis
            => Retrieve("ellipsis");

        public static UmaImage Home
            => Retrieve("home");

        /// <summary>
        /// Like the other properties, this resolves to "WelriVio.UI.Assets.weltador.svg".
        /// </summary>
        public static UmaImage Weltador
            => Retrieve("weltador");

        public static UmaImage User
            => Retrieve("user");

        public static UmaImage Warning
            => Retrieve("warning");
    }
}
