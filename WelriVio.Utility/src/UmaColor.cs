using System;
using System.Collections.Generic;

namespace WelriVio.Utility
{
    /// <summary>
    /// A platform-neutral ARGB colour; platform code converts it to its own colour type.
    /// </summary>
    public struct UmaColor : IEquatable<UmaColor>
    {
        // Built on first use: UmaColors' fields are created through this type, so reading them
        // while this type initializes would see empty colours.
        private static Dictionary<string, UmaColor> _graniteTokens;
        private static Dictionary<string, UmaColor> _emphases;

        private static Dictionary<string, UmaColor> GraniteTokens => _graniteTokens ??= new Dictionary<string, UmaColor>(StringComparer.OrdinalIgnoreCase)
        {
            { "granite-color-background", UmaColors.White },
            { "granite-color-background-variant", FromArgb(0xff, 0xf2, 0xf2, 0xf5) },
            { "granite-color-background-info", FromArgb(0xff, 0xe1, 0xf0, 0xf8) },
            { "granite-color-background-ok", FromArgb(0xff, 0xe3, 0xf2, 0xe2) },
            { "granite-color-border-hard", FromArgb(0xff, 0x7a, 0x7a, 0x94) },
            { "granite-color-border-soft", FromArgb(0xff, 0xd6, 0xd6, 0xde) },
            { "granite-color-signal-info", UmaColors.Info },
            { "granite-color-signal-ok", UmaColors.Success },
            { "granite-color-text", FromArgb(0xff, 0x1e, 0x1e, 0x28) },
            { "granite-color-text-weak", FromArgb(0xff, 0x5a, 0x5a, 0x6e) },
            { "granite-color-text-hint", FromArgb(0xff, 0x9a, 0x9a, 0xaa) },
        };

        private static Dictionary<string, UmaColor> Emphases => _emphases ??= new Dictionary<string, UmaColor>(StringComparer.OrdinalIgnoreCase)
        {
            { "info", UmaColors.Info },
            { "ok", UmaColors.Success },
            { "success", UmaColors.Success },
            { "valid", UmaColors.Success },
            { "warning", UmaColors.Warning },
            { "error", UmaColors.Failure },
            { "failure", UmaColors.Failure },
            { "neutral", UmaColors.Gray },
        };

        public UmaColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static UmaColor FromArgb(int a, int r, int g, int b)
        {
            return new UmaColor((byte)a, (byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// An unknown token gives black, so text stays readable.
        /// </summary>
        public static UmaColor FromGraniteToken(string token)
        {
            return token != null && GraniteTokens.TryGetValue(token, out var color) ? color : UmaColors.Black;
        }

        /// <summary>
        /// Maps a server emphasis such as "warning", "state-warning" or "complementary-3" to a
        /// colour; an empty or unknown emphasis gives null.
        /// </summary>
        public static UmaColor? FromEmphasis(string emphasis)
        {
            if (string.IsNullOrWhiteSpace(emphasis))
                return null;

            var name = emphasis.Trim();
            var dash = name.LastIndexOf('-');
            if (dash > 0 && name.StartsWith("complementary", StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(name.Substring(dash + 1), out var index) && index >= 1 && index <= UmaColors.ComplementaryColors.Length)
            {
                return UmaColors.ComplementaryColors[index - 1];
            }

            if (Emphases.TryGetValue(name, out var color) || (dash > 0 && Emphases.TryGetValue(name.Substring(dash + 1), out color)))
                return color;
            return null;
        }

        /// <summary>
        /// Moves each channel towards the other colour by amount, 0 keeping this colour and 1
        /// giving the other.
        /// </summary>
        public UmaColor Tint(UmaColor color, double amount)
        {
            return FromArgb(Mix(A, color.A, amount), Mix(R, color.R, amount), Mix(G, color.G, amount), Mix(B, color.B, amount));
        }

        /// <summary>
        /// Black on light colours, white on dark ones.
        /// </summary>
        public UmaColor ToForegroundColor()
        {
            var luminance = (0.299 * R + 0.587 * G + 0.114 * B) / 255;
            return luminance > 0.6 ? UmaColors.Black : UmaColors.White;
        }

        private static int Mix(byte from, byte to, double amount)
        {
            return (int)Math.Round(from + (to - from) * amount);
        }

        public bool Equals(UmaColor other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is UmaColor other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }
    }
}
