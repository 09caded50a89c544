// Stand-in for Easy Mobile's native UI, sharing and rating prompt: alerts and shares are printed, screenshots are blank PNG files (there is no renderer).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace EasyMobile
{
    public static class MobileNativeUI
    {
        public static void Alert(string title, string message) => Debug.Log("Alert: " + title + " - " + message);
    }

    public static class MobileNativeRatingRequest
    {
        /// <summary>No native rating prompt exists here.</summary>
        public static bool CanRequestRating() => false;
        public static void RequestRating() => Debug.Log("Rating: rating prompt requested");
    }

    public static class MobileNativeShare
    {
        public static void ShareText(string text) => Debug.Log("Share: text \"" + text + "\"");
        public static void ShareURL(string url) => Debug.Log("Share: URL " + url);
        public static void ShareImage(string imagePath, string message) => Debug.Log("Share: image " + imagePath + " \"" + message + "\"");

        /// <summary>Writes an opaque black PNG of width x height (rounded) to persistentDataPath/filename.png and returns its path.</summary>
        public static string SaveScreenshot(float startX, float startY, float width, float height, string filename)
        {
            int w = (int)Math.Round(width), h = (int)Math.Round(height);
            if (w < 1 || h < 1) throw new ArgumentException("Screenshot size must be at least 1x1, was " + width + "x" + height);
            Directory.CreateDirectory(Application.persistentDataPath);
            string path = Path.Combine(Application.persistentDataPath, filename + ".png");
            File.WriteAllBytes(path, Png.Blank(w, h));
            return path;
        }

        /// <summary>Saves a full-screen screenshot and shares it; returns the file's path.</summary>
        public static string ShareScreenshot(string filename, string message)
        {
            string path = SaveScreenshot(0, 0, Screen.width, Screen.height, filename);
            ShareImage(path, message);
            return path;
        }
    }

    /// <summary>A minimal PNG writer: 8-bit RGBA, one IDAT chunk, no filtering.</summary>
    internal static class Png
    {
        static readonly uint[] crcTable = MakeCrcTable();

        public static byte[] Blank(int width, int height)
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });

            var header = new byte[13];
            WriteUInt32(header, 0, (uint)width);
            WriteUInt32(header, 4, (uint)height);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type: RGBA
            // compression, filter and interlace methods stay 0
            WriteChunk(png, "IHDR", header);

            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, leaveOpen: true))
            {
                var row = new byte[1 + width * 4]; // filter byte 0, then black pixels with alpha 255
                for (int x = 0; x < width; x++) row[1 + x * 4 + 3] = 255;
                for (int y = 0; y < height; y++) zlib.Write(row);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            WriteUInt32(buf, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
            Buffer.BlockCopy(data, 0, buf, 8, data.Length);
            WriteUInt32(buf, 8 + data.Length, Crc(buf, 4, 4 + data.Length)); // covers type and data
            s.Write(buf);
        }

        static void WriteUInt32(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static uint Crc(byte[] b, int start, int count)
        {
            uint c = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) c = crcTable[(c ^ b[i]) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }
    }
}
