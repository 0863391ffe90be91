/*
 * Wraps a byte payload, either UTF-8 JSON or raw bytes, and converts it to and from a 4-byte
 * little-endian Int32 length prefix followed by the payload.
 */
using System.IO;
using System.Text;

namespace WelriVio.Metadata
{
  public class MetadataBlob
  {
    public static MetadataBlob FromJson(string json)
    {
      return new MetadataBlob(Encoding.UTF8.GetBytes(json));
    }

    public static MetadataBlob FromByteArray(byte[] bytes)
    {
      using (MemoryStream memoryStream = new MemoryStream(bytes))
      {
        using (BinaryReader binaryReader = new BinaryReader(memoryStream))
        {
          // BinaryReader.ReadBytes returns fewer bytes than asked if the input ends early, rather
          // than throwing.
          int lenght = binaryReader.ReadInt32();
          return new MetadataBlob(binaryReader.ReadBytes(lenght));
        }
      }
    }

    public static MetadataBlob FromJsonByteArray(
      byte[] cpi)
    {
      // The array is kept as given, with no length prefix expected.
      return new MetadataBlob(cpi);
    }

    private MetadataBlob(byte[] cpi)
    {
      this.Cpi = cpi;
    }

    public byte[] Cpi { get; }

    public byte[] ToByteArray()
    {
      byte[] array;
      // A 3-byte payload yields 7 bytes: 03 00 00 00, then the payload.
      using (MemoryStream memoryStream = new MemoryStream(4 + this.Cpi.Length))
      {
        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
        {
          binaryWriter.Write(this.Cpi.Length);
          binaryWriter.Write(this.Cpi);
          array = memoryStream.ToArray();
        }
      }
      return array;
    }
  }
}
