/*
 * Declares Polygon as a 24-byte sequential native value type whose MarshalCopy copies one polygon
 * into another through Module1.dbc.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using std;

namespace VisiLibity
{
	[Microsoft.VisualC.MiscellaneousBits(64)]
	[Microsoft.VisualC.DebugInfoInPDB]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	[NativeCppClass]
	public struct Polygon
	{
		public unsafe static void MarshalCopy(Polygon* destination, Polygon* source)
		{
			Module1.dbc((fs*)destination, (fs*)source);
		}
	}
}
