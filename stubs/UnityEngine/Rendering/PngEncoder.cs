// Stand-in for the Unity engine (UnityEngine.Rendering): the PNG file format that EncodeToPNG and
// ScreenCapture write (8-bit RGBA, zlib-compressed rows, CRC-checked chunks).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.Rendering
{
    internal static class PngEncoder
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] s_crcTable;

        /// <summary>Encodes an image whose pixel (x, y) comes from pixelAt, with y = 0 the bottom row as in the engine.</summary>
        public static byte[] Encode(int width, int height, Func<int, int, Color32> pixelAt)
        {
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(s_signature, 0, s_signature.Length);
                byte[] header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                // Bit depth 8 and colour type 6 (RGBA), as the PNG standard numbers them; the
                // remaining header bytes stay 0.
                header[8] = 8;
                header[9] = 6;
                WriteChunk(output, "IHDR", header);
                using (MemoryStream data = new MemoryStream())
                {
                    using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Fastest, true))
                    {
                        byte[] row = new byte[1 + width * 4];
                        // Rows are written from the top, because PNG stores rows top-down while
                        // pixelAt counts y from the bottom. The first byte of each row is never
                        // set, so it stays 0, which is PNG's no-filter mark.
                        for (int y = height - 1; y >= 0; y--)
                        {
                            for (int x = 0; x < width; x++)
                            {
                                Color32 pixel = pixelAt(x, y);
                                int offset = 1 + x * 4;
                                row[offset] = pixel.r;
                                row[offset + 1] = pixel.g;
                                row[offset + 2] = pixel.b;
                                row[offset + 3] = pixel.a;
                            }
                            zlib.Write(row, 0, row.Length);
                        }
                    }
                    WriteChunk(output, "IDAT", data.ToArray());
                }
                WriteChunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            output.Write(length, 0, 4);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, typeBytes);
            crc = Crc(crc, data) ^ 0xFFFFFFFFu;
            byte[] crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            output.Write(crcBytes, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            if (s_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                s_crcTable = table;
            }
            foreach (byte b in data)
            {
                crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
