namespace Brimeto.MGISSDK.Utilities
{
	/// <summary>
	/// Provides access to a logging object for all the assemblies.
	/// </summary>
	public class Log
	{
		#region Public Methods
		/// <summary>
		/// Retrieves and stores a reference to the logging interface. This
		/// value is a singleton that is shared by all managed assemblies.
		/// </summary>
		public static ILog Instance { get { return _instance; } set { _instance = value; } }
		#endregion

		#region Private Fields

		/// <summary>
		/// Starts as a NullLogger so callers can log before any logger is assigned. Assigning null
		/// would break that.
		/// </summary>
		private static ILog _instance = new NullLogger();

		#endregion
	}
}
