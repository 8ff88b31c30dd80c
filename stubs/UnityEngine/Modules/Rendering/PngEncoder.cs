// Part of the stand-in for Unity's image encoding (UnityEngine): writes a PNG file image (the
// signature, IHDR, one zlib-compressed IDAT, IEND, each chunk with its CRC-32).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngEncoder
    {
        private static readonly uint[] CrcTable = MakeCrcTable();

        // rgba: 4 bytes a pixel, bottom row first (Unity's order); PNG rows go top first.
        public static byte[] Encode(int width, int height, byte[] rgba, bool alpha)
        {
            int channels = alpha ? 4 : 3;
            var raw = new byte[height * (1 + width * channels)];
            int o = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[o++] = 0; // filter: none
                for (int x = 0; x < width; x++)
                {
                    int i = (row * width + x) * 4;
                    for (int c = 0; c < channels; c++)
                    {
                        raw[o++] = rgba[i + c];
                    }
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;                          // bits per channel
            header[9] = (byte)(alpha ? 6 : 2);      // colour type: RGBA or RGB
            header[10] = 0;                         // compression: deflate
            header[11] = 0;                         // filter method
            header[12] = 0;                         // no interlace
            WriteChunk(png, "IHDR", header);

            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length);
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes);
            stream.Write(data);
            uint crc = UpdateCrc(0xFFFFFFFFu, typeBytes);
            crc = UpdateCrc(crc, data) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes);
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        // The CRC-32 of PNG (reflected polynomial 0xEDB88320).
        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
