using System;
using System.Security.Principal;
using System.Windows.Forms;

namespace Squad_Manager.Technical
{
	public static class VistaSecurity
	{
		#region Constants and Data Structures

		// this is not an bool because the api specifies that this may contain something other than 1
		private const uint TRUE = 1;

		// this is not an enum because most of the constants can be mixed together as bit flags for different functions
		private const uint BCM_SETSHIELD = 0x0000160C;

		#endregion

		#region Static methods

		/// <summary>
		/// Returns true if the Operating System is >= Vista/WS2008 or later.
		/// </summary>
		/// <returns></returns>
		public static bool IsVista()
		{
			return Environment.OSVersion.Version.Major >= 6;
			// Major Version 6 is Windows Vista/WS2008/WS2008R2/W7/W8
			// Minor Version >= 1 is WS2008R2/W7/W8
		}

		/// <summary>
		/// Test if the current user has Windows Administrative rights.
		/// Returns true if the user is an Administrator.
		/// </summary>
		/// <returns></returns>
		public static bool IsAdmin()
		{
			WindowsIdentity wid = WindowsIdentity.GetCurrent();
			WindowsPrincipal prp = new WindowsPrincipal(wid);
			// Under UAC this is true only when the process runs elevated.
			return prp.IsInRole(WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// Add Shield to a Button. In actuality, this will turn the button from
		/// the Classic style to the System (XP)/Windows (Vista/W7/W8) style.
		/// </summary>
		/// <param name="b">Button to apply</param>
		public static void AddShieldToButton(Button b)
		{
			// Null and disposed are checked before reading Handle, because reading Handle on a
			// disposed control throws, and reading it on a live one creates the window handle.
			if (b == null || b.IsDisposed || b.Handle == IntPtr.Zero)
			{
				return;	
			}
			
			// The shield is drawn only on system-drawn buttons, so the style must change before
			// the message is sent.
			b.FlatStyle = FlatStyle.System;
			ApiInterface.SendMessage(b.Handle, BCM_SETSHIELD, (IntPtr)0, (IntPtr)0x00000001);
			// 0x00000001 -> TRUE
		}
		#endregion
	}
}
