using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The servers file: a text file in the app's data folder naming one server a line. While it
	/// exists the login view offers its servers to choose from.
	/// </summary>
	public static class Servers
	{
		public static string ServersFileName
		{
			get { return Path.Combine(ApplicationController.Instance.DataFolder, "Servers.txt"); }
		}

		public static bool ServersFileExists
		{
			get { return File.Exists(ServersFileName); }
		}

		public static IEnumerable<string> ServerList
		{
			get
			{
				if (!ServersFileExists)
					return Enumerable.Empty<string>();
				return File.ReadAllLines(ServersFileName).Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
			}
		}

		/// <summary>
		/// Creates the file, when there is none, with the server in use as its first line.
		/// </summary>
		public static void CreateServersFile()
		{
			if (!ServersFileExists)
				File.WriteAllLines(ServersFileName, new[] { SettingsManager.Instance.ServerPath });
		}

		public static void DeleteServersFile()
		{
			File.Delete(ServersFileName);
		}
	}
}
