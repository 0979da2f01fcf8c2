namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// A file to fetch from the server into a local file; UserToken is handed back untouched when
	/// the download completes.
	/// </summary>
	public class FileDownloadInfo
	{
		public string UriString { get; set; }

		public string FileName { get; set; }

		public object UserToken { get; set; }

		public bool Success { get; set; }
	}
}
