/*
 * Holds named colours as static readonly values built through UmaColor.FromArgb. UmaColor's token
 * and emphasis tables read them lazily, and FromEmphasis maps "complementary-N" to the Nth entry
 * of ComplementaryColors.
 */
using System.Collections.Generic;

namespace WelriVio.Utility
{
    public static class UmaColors
    {
        /// <summary>
        /// Alpha is 0, so the white channels do not show.
        /// </summary>
        public static readonly UmaColor Transparent = UmaColor.FromArgb(0x00, 0xff, 0xff, 0xff);
        public static readonly UmaColor White = UmaColor.FromArgb(0xff, 0xff, 0xff, 0xff);
        public static readonly UmaColor Black = UmaColor.FromArgb(0xff, 0x00, 0x00, 0x00);
        public static readonly UmaColor Gray = UmaColor.FromArgb(0xff, 0x80, 0x80, 0x80);

        public static readonly UmaColor WeltadorPurple = UmaColor.FromArgb(0xff, 0x87, 0x3e, 0x8d);
        public static readonly UmaColor WeltadorPurpleLight = UmaColor.FromArgb(0xff, 0xb5, 0x83, 0xb9);
        public static readonly UmaColor WeltadorPurpleDark = UmaColor.FromArgb(0xff, 0x5e, 0x2b, 0x63);
        public static readonly UmaColor WeltadorBlueLight = UmaColor.FromArgb(0xff, 0x00, 0x87, 0xc1);
        public static readonly UmaColor WeltadorGrayLight = UmaColor.FromArgb(0xff, 0xd6, 0xd6, 0xde);
        public static readonly UmaColor WeltadorGrayDark = UmaColor.FromArgb(0xff, 0x7a, 0x7a, 0x94);
        public static readonly UmaColor WeltadorRed = UmaColor.FromArgb(0xff, 0xc2, 0x00, 0x69);
        public static readonly UmaColor WeltadorOrange = UmaColor.FromArgb(0xff, 0xec, 0x67, 0x06);
        public static readonly UmaColor WeltadorGreen = UmaColor.FromArgb(0xff, 0x36, 0x9b, 0x30);
        public static readonly UmaColor KeyCloakBlue = UmaColor.FromArgb(0xff, 0x00, 0x66, 0xa1);

        /// <summary>
        /// Static fields initialize in textual order, so each alias must stay below the field it
        /// copies; placed above it, the alias would read the default value. These are struct
        /// copies, not links.
        /// </summary>
        public static readonly UmaColor Success = WeltadorGreen;
        public static readonly UmaColor Info = WeltadorBlueLight;
        public static readonly UmaColor Warning = WeltadorOrange;
        public static readonly UmaColor Failure = UmaColor.FromArgb(0xff, 0xd0, 0x21, 0x2c);

        /// <summary>
        /// Order matters: FromEmphasis counts from 1, so with these seven entries "complementary-1"
        /// to "complementary-7" are valid and any other number gives null.
        /// </summary>
        internal static readonly UmaColor[] ComplementaryColors =
        {
            UmaColor.FromArgb(0xff, 0x00, 0x87, 0xc1),
            UmaColor.FromArgb(0xff, 0xec, 0x67, 0x06),
            UmaColor.FromArgb(0xff, 0x36, 0x9b, 0x30),
            UmaColor.FromArgb(0xff, 0x87, 0x3e, 0x8d),
            UmaColor.FromArgb(0xff, 0x96, 0xc0, 0x3a),
            UmaColor.FromArgb(0xff, 0x5c, 0x7d, 0xa3),
            UmaColor.FromArgb(0xff, 0xc2, 0x00, 0x69),
        };

        /// <summary>
        /// Exposes the same array, in order, as a sequence.
        /// </summary>
        public static IEnumerable<UmaColor> Complementary => ComplementaryColors;
    }
}
