/*
 * Maps fixed icon names to images: each property passes one lowercase, hyphenated name to Load,
 * which hands it to UmaImages.Retrieve and returns whatever that gives back.
 */
using WelriVio.UI.Assets;
using WelriVio.UI.Images;

namespace WelriVio.UI.Icons
{
    /// <summary>
    /// The framework's icons, read from its embedded SVG resources by name.
    /// </summary>
    public static class IconUtils
    {
        /// <summary>
        /// Any name may be passed, including ones not listed below; what comes back for an unknown
        /// or null name is decided by UmaImages.Retrieve, not here.
        /// </summary>
        public static UmaImage Load(string name) => UmaImages.Retrieve(name);

        /// <summary>
        /// Each property is a getter with no backing field, so every read calls Load again and
        /// nothing is kept in this class; a caller that needs the same image repeatedly can hold on
        /// to the returned value.
        /// </summary>
        public static UmaImage Ascending => Load("ascending");

        public static UmaImage Attachment => Load("attachment");

        public static UmaImage BlowUp => Load("blow-up");

        public static UmaImage CaretLeft => Load("caret-left");

        public static UmaImage CaretRight => Load("caret-right");

        public static UmaImage Check => Load("check");

        public static UmaImage CircleSolid => Load("circle-solid");

        public static UmaImage Close => Load("close");

        public static UmaImage Conversation => Load("conversation");

        public static UmaImage Descending => Load("descending");

        public static UmaImage Document => Load("document");

        public static UmaImage DocumentClose => Load("document-close");

        public static UmaImage Error => Load("error");

        public static UmaImage IncomingCall => Load("incoming-call");

        public static UmaImage Information => Load("information");

        public static UmaImage Location => Load("location");

        public static UmaImage Maintenance => Load("maintenance");

        public static UmaImage MissedCall => Load("missed-call");

        public static UmaImage OutgoingCall => Load("outgoing-call");

        public static UmaImage People => Load("people");

        public static UmaImage Phone => Load("phone");

        public static UmaImage Pin => Load("pin");

        public static UmaImage PinSolid => Load("pin-solid");

        public static UmaImage Search => Load("search");

        public static UmaImage TriangleDown => Load("triangle-down");

        public static UmaImage User => Load("user");

        public static UmaImage Warning => Load("warning");
    }
}
