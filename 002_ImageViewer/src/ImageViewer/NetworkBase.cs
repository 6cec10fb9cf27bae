/*
 * Shared protocol helpers: version constants and a default port, a password hash tied to the
 * current date, reading a leading 4-byte integer from a stream or byte array, and packing points
 * and rectangles into Int32 byte arrays in BitConverter's machine byte order.
 */
namespace ImageViewer
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;

    public static class NetworkBase
    {
        public const uint PROTOCOL_VERSION = 5;
        public const uint MIN_VERSION = 4;
        public const int defaultPort = 23000;
        public const int nullValue = 0x55555555;

        public static string hashPassword(string passPlain)
        {
            // The local date is appended, so both sides produce matching hashes only on the same
            // calendar day.
            string s = passPlain + DateTime.Now.ToString("yyyy-MM-dd");
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = new byte[encoding.GetByteCount(s)];
            encoding.GetBytes(s, 0, s.Length, bytes, 0);
            SHA512Managed managed = new SHA512Managed();
            byte[] buffer = managed.ComputeHash(bytes);
            string hash = "";
            foreach (byte b in buffer)
            {
                // Format "X" does not pad, so a byte becomes one or two hex digits (0x0A gives
                // "A"), making the string 64 to 128 characters long.
                hash = hash + b.ToString("X");
            }
            return hash;
        }

        public static int extractExpectedBytes(Stream stream, int bytesAvailable)
        {
            if (bytesAvailable < 4)
            {
                return 0;
            }
            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, buffer.Length);
            return BitConverter.ToInt32(buffer, 0);
        }

        public static int extractExpectedBytes(ref byte[] buffer)
        {
            if (buffer.Length < 4)
            {
                return 0;
            }
            // The clone keeps the original bytes to copy from once Resize has replaced buffer with
            // an array 4 shorter; e.g. 10 bytes leave the 6 that followed the integer.
            byte[] sourceArray = (byte[]) buffer.Clone();
            Array.Resize<byte>(ref buffer, buffer.Length - 4);
            Array.Copy(sourceArray, 4, buffer, 0, buffer.Length);
            return BitConverter.ToInt32(sourceArray, 0);
        }

        public static byte[] polyToArray(Point[] poly)
        {
            // Each point takes 8 bytes, X then Y; an empty array gives an empty result.
            byte[] destinationArray = new byte[(poly.Length * 2) * 4];
            int destinationIndex = 0;
            foreach (Point point in poly)
            {
                BitConverter.GetBytes(point.X).CopyTo(destinationArray, destinationIndex);
                destinationIndex += 4;
                BitConverter.GetBytes(point.Y).CopyTo(destinationArray, destinationIndex);
                destinationIndex += 4;
            }
            return destinationArray;
        }

        public static byte[] rectToArray(Rectangle rect)
        {
            byte[] destinationArray = new byte[0x10];
            // Right and Bottom are exclusive edges: Rectangle(10, 20, 30, 40) packs 10, 20, 40,
            // 60.
            BitConverter.GetBytes(rect.Left).CopyTo(destinationArray, 0);
            BitConverter.GetBytes(rect.Top).CopyTo(destinationArray, 4);
            BitConverter.GetBytes(rect.Right).CopyTo(destinationArray, 8);
            BitConverter.GetBytes(rect.Bottom).CopyTo(destinationArray, 12);
            return destinationArray;
        }
    }
}
