/*
 * P/Invoke wrappers for coredll.dll, the Windows CE core library, covering named mutexes and
 * special folder paths. GetNamedMutex calls CreateMutex and reports through createdNew whether the
 * name already existed; ReleaseNamedMutex releases and then closes that handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace GalneNix.Win32
{
	public static class Native
	{
		// Well-known folder CSIDs for SHGetSpecialFolderPath
		public const Int32 CSIDL_PROGRAM = 0x0002;
		public const Int32 CSIDL_MY_DOCUMENTS = 0x0005; // My Documents folder
		public const Int32 CSIDL_STARTUP = 0x0007; // System Startup folder
		public const Int32 CSIDL_START_MENU = 0x000B; // \Windows\Start Menu
		public const Int32 CSIDL_FONTS = 0x0014; // Fonts folder
		public const Int32 CSIDL_FAVORITES = 0x0016; // \Windows\Favorites folder
		public const Int32 CSIDL_PROGRAM_FILES = 0x0026; // Program Files folder

		/// <summary>
		/// Gives the name CSIDL_PERSONAL to the My Documents folder value.
		/// </summary>
		public enum CSIDL
		{
			CSIDL_PERSONAL = CSIDL_MY_DOCUMENTS
		}

		[DllImport("coredll.dll", SetLastError = true)]
		public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool InitialOwner, String MutexName);
		[DllImport("coredll.dll", SetLastError = true)]
		public static extern bool ReleaseMutex(IntPtr hMutex);
		[DllImport("Coredll.dll")]
		public static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, System.Text.StringBuilder lpszPath, int nFolder, bool fCreate);

		const Int64 ERROR_ALREADY_EXISTS = 183;

		public static IntPtr GetNamedMutex(bool initiallyOwned, String name, out bool createdNew)
		{
			IntPtr handle = CreateMutex(IntPtr.Zero, initiallyOwned, name);
			// Read at once after CreateMutex, since SetLastError only keeps the error of the
			// latest marshalled call and another P/Invoke would overwrite it.
			Int64 lastError = Marshal.GetLastWin32Error();
			// When the name is taken, CreateMutex returns a handle to the existing mutex and sets
			// ERROR_ALREADY_EXISTS, which makes createdNew false.
			createdNew = (lastError != ERROR_ALREADY_EXISTS);
			return handle;
		}

		public static void ReleaseNamedMutex(IntPtr mutexHandle)
		{
			// A zero handle is skipped, so passing one makes no native call.
			if (mutexHandle != IntPtr.Zero)
			{
				ReleaseMutex(mutexHandle);
				CloseHandle(mutexHandle);
			}
		}

		[DllImport("coredll.dll", SetLastError = true)]
		internal static extern int CloseHandle(IntPtr hObject);
	}
}
