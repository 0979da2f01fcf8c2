namespace Brimeto.MGISSDK.Utilities
{
	/// <summary>
	/// MGIS Proxy Server helper Class
	/// </summary>
	public static class ProxySettings
	{
		/// <summary>
		/// MGIS Proxy Server Address
		/// </summary>
		public static string Address { get; set; }

		/// <summary>
		/// MGIS Proxy Server Port Number
		/// </summary>
		public static int Port { get; set; }
	}
}
