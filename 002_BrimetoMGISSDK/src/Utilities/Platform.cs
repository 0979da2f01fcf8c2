namespace Brimeto.MGISSDK.Utilities
{
	using System;

	/// <summary>
	/// Local platform helper for helping with Windows Mobile / Windows Desktop delivery
	/// </summary>
	public static class Platform
	{
		/// <summary>
		/// Determines whether we are building for Windows Mobile or not
		/// </summary>
		public static bool IsWindowsMobile
		{
			get { return _isWindowsMobile; }
		}

		#region Private fields

		/// <summary>
		/// Evaluated once when the class is first used.
		/// </summary>
		private static bool _isWindowsMobile = Environment.OSVersion.Platform == PlatformID.WinCE;

		#endregion
	}
}
