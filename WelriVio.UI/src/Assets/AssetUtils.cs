/*
 * Builds images and sound streams from resources embedded in the assembly that declares
 * AssetUtils. Each resource name is the fixed prefix plus the given name plus an extension: .svg
 * for images and .mp3 for sounds. The static image properties pass a fixed name to Load, so every
 * read constructs a new UmaImage and nothing is cached. ToByteArray copies any stream into an
 * array, for example a stream returned by LoadSoundAsStream.
 */
namespace WelriVio.UI.Assets
{
    using System;
    using System.IO;
    using System.Reflection;
    using WelriVio.UI.Images;
    using WelriVio.Utility;

    /// <summary>
    /// Loads resources embedded in this assembly under the "WelriVio.UI.Assets." prefix. Name
    /// is the file name without its extension.
    /// </summary>
    public sealed class AssetUtils
    {
        public static UmaImage Load(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // For example, "tree-diagram" gives the resource
            // "WelriVio.UI.Assets.tree-diagram.svg". Unlike LoadSoundAsStream, this method does
            // not check that the resource exists; the name goes straight to the UmaImage
            // constructor.
            return new UmaImage(typeof(AssetUtils).GetTypeInfo().Assembly, "WelriVio.UI.Assets." + name + ".svg");
        }

        public static UmaImage Load(string name, UmaColor color)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Builds the same resource name as the single-argument overload and also passes the
            // color to the UmaImage constructor.
            return new UmaImage(typeof(AssetUtils).GetTypeInfo().Assembly, "WelriVio.UI.Assets." + name + ".svg", color);
        }

        public static Stream LoadSoundAsStream(string soundName)
        {
            if (soundName == null)
            {
                throw new ArgumentNullException(nameof(soundName));
            }

            // GetManifestResourceStream returns null when no resource has this name, and the check
            // below turns that into a FileNotFoundException. The stream is returned open, so the
            // caller must dispose it.
            var stream = typeof(AssetUtils).GetTypeInfo().Assembly.GetManifestResourceStream("WelriVio.UI.Assets." + soundName + ".mp3");
            if (stream == null)
            {
                throw new FileNotFoundException("Could not load the sound file with name '" + soundName + "'.");
            }

            return stream;
        }

        /// <summary>
        /// Reads from the stream's current position until Read returns 0. The stream is neither
        /// rewound nor disposed here, so the caller keeps ownership of it.
        /// </summary>
        public static byte[] ToByteArray(Stream stream)
        {
            // Each Read asks for at most 16384 bytes. For example, a 40000-byte stream can arrive
            // as 16384, 16384 and 7248 bytes, and a fourth Read returning 0 ends the loop.
            const int bufferSize = 0x4000;
            var buffer = new byte[bufferSize];

            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// This and the following image properties call Load on every access, so repeated reads
        /// create separate UmaImage instances.
        /// </summary>
        public static UmaImage Database
        {
            get
            {
                return Load("database");
            }
        }

        public static UmaImage Weltador
        {
            get
            {
                return Load("weltador");
            }
        }

        public static UmaImage Action
        {
            get
            {
                return Load("action");
            }
        }

        public static UmaImage Blank
        {
            get
            {
                return Load("blank");
            }
        }

        public static UmaImage TreeDiagram
        {
            get
            {
                return Load("tree-diagram");
            }
        }

        public static UmaImage CircleFilled
        {
            get
            {
                return Load("circle-filled");
            }
        }

        public static UmaImage Circle
        {
            get
            {
                return Load("circle");
            }
        }

        public static UmaImage TimeZone
        {
            get
            {
                return Load("time-zone");
            }
        }
    }
}
