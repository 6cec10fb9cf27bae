using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace ImageViewer
{
	/// <summary>
	/// The layout of a message as <see cref="NetworkingServer"/> and <see cref="NetworkingClient"/> exchange it:
	/// [uint length of the rest][byte <see cref="NetworkIDs"/>][payload]. A payload is a UTF-8 string, a binary block, or both:
	/// POINT carries 8 bytes in front of the string; IMAGE, REPAINT, SELECTION, SELECTION_POLY and GENERIC_BINARY carry [int length][binary][string].
	/// </summary>
	internal static class NetworkFrame
	{
		internal const int headerSize = 5;

		/// <summary>Builds a whole message; the length and the identifier are filled in when it is sent.</summary>
		internal static byte[] build (NetworkIDs id, string message, byte[] binary)
		{
			byte[] str = message == null ? new byte[0] : Encoding.UTF8.GetBytes (message);
			// the messages that parse reads with a length in front of their binary part
			int prefix = (id == NetworkIDs.IMAGE || id == NetworkIDs.REPAINT || id == NetworkIDs.SELECTION
				|| id == NetworkIDs.SELECTION_POLY || id == NetworkIDs.GENERIC_BINARY) ? 4 : 0;
			int binLength = binary == null ? 0 : binary.Length;

			// Example: IMAGE with 100 bytes of binary and the message "a" gives 5 + 4 + 100 + 1 =
			// 110 bytes, and send writes 106 as the length.
			byte[] buffer = new byte[headerSize + prefix + binLength + str.Length];
			if (prefix > 0)
				BitConverter.GetBytes (binLength).CopyTo (buffer, headerSize);
			if (binary != null)
				binary.CopyTo (buffer, headerSize + prefix);
			str.CopyTo (buffer, headerSize + prefix + binLength);
			return buffer;
		}

		/// <summary>Splits a received message (identifier at index 0) into its string and binary part.</summary>
		internal static void parse (byte[] msg, out string message, out byte[] binary)
		{
			// msg has no length prefix, so offsets are 4 less than in build's buffer: the binary
			// length sits at 1 instead of 5.
			NetworkIDs id = (NetworkIDs)msg[0];
			message = "";
			binary = new byte[0];

			switch (id)
			{
				case NetworkIDs.ZOOM_FACTOR:
				case NetworkIDs.MOUSE_STATE:
				case NetworkIDs.MARKER_FULL:
				case NetworkIDs.MARKER_UPDATE:
				case NetworkIDs.CALIBRATION_DATA:
					binary = sub (msg, 1, msg.Length - 1);
					break;

				case NetworkIDs.POINT:
					binary = sub (msg, 1, Math.Min (8, msg.Length - 1));
					if (msg.Length > 9)
						message = Encoding.UTF8.GetString (msg, 9, msg.Length - 9);
					break;

				case NetworkIDs.IMAGE:
				case NetworkIDs.REPAINT:
				case NetworkIDs.SELECTION:
				case NetworkIDs.SELECTION_POLY:
				case NetworkIDs.GENERIC_BINARY:
					{
						// BitConverter uses the machine's byte order, so both ends need the same
						// one.
						int binLength = BitConverter.ToInt32 (msg, 1);
						binary = sub (msg, 5, binLength);
						message = Encoding.UTF8.GetString (msg, 5 + binLength, msg.Length - 5 - binLength);
					}
					break;

				default:
					message = Encoding.UTF8.GetString (msg, 1, msg.Length - 1);
					break;
			}
		}

		internal static byte[] pointToArray (int x, int y)
		{
			byte[] bin = new byte[8];
			BitConverter.GetBytes (x).CopyTo (bin, 0);
			BitConverter.GetBytes (y).CopyTo (bin, 4);
			return bin;
		}

		internal static Point arrayToPoint (byte[] bin, int offset)
		{
			return new Point (BitConverter.ToInt32 (bin, offset), BitConverter.ToInt32 (bin, offset + 4));
		}

		/// <summary>The text a beacon travels with: "beacon:AARRGGBB:name".</summary>
		internal static string beaconToString (Color col, string name)
		{
			// X8 prints the ARGB int as 8 hex digits even when it is negative, and
			// stringToBeacon's base-16 Convert.ToInt32 reads it back to the same int.
			return String.Format ("beacon:{0:X8}:{1}", col.ToArgb (), name);
		}

		internal static bool stringToBeacon (string message, out Color col, out string name)
		{
			col = Color.Empty;
			name = null;
			// Splits into at most 3 parts, so a name may contain colons: "beacon:FF00FF00:a:b"
			// gives the name "a:b".
			string[] parts = message.Split (new char[] { ':' }, 3);
			if (parts.Length < 3 || parts[0] != "beacon")
				return false;
			col = Color.FromArgb (Convert.ToInt32 (parts[1], 16));
			name = parts[2];
			return true;
		}

		internal static byte[] imageToArray (Image img)
		{
			// An empty array stands for no image, and arrayToImage turns it back into null.
			if (img == null)
				return new byte[0];
			using (MemoryStream ms = new MemoryStream ())
			{
				img.Save (ms, ImageFormat.Png);
				return ms.ToArray ();
			}
		}

		internal static Bitmap arrayToImage (byte[] data)
		{
			if (data == null || data.Length == 0)
				return null;
			// The MemoryStream is left open, because a Bitmap made from a stream needs that stream
			// for as long as the Bitmap lives.
			return new Bitmap (new MemoryStream (data));
		}

		private static byte[] sub (byte[] src, int offset, int count)
		{
			// A negative count yields an empty array instead of throwing.
			byte[] dst = new byte[Math.Max (0, count)];
			Array.Copy (src, offset, dst, 0, dst.Length);
			return dst;
		}
	}
}
