/*
 * Two debug operations for the server: one sets a test-mode debug level, starting at None, and one
 * names a debug file, starting null.
 */
#region DebugLevelOperation
namespace GNSSServerProxy.Operations
{
	public class DebugLevelOperation : IServerOperation
	{
		public ActiveGNSS.TestModeDebugLevel DebugLevel { get; set; }

		public DebugLevelOperation()
		{
			DebugLevel = ActiveGNSS.TestModeDebugLevel.TestModeDebugLevel_None;
		}

		public DebugLevelOperation(ActiveGNSS.TestModeDebugLevel debugLevel)
		{
			DebugLevel = debugLevel;
		}
	}
}
#endregion

#region DebugFileOperation
namespace GNSSServerProxy.Operations
{
	/// <summary>
	/// The file is passed on as a plain string; no checks are made on it here.
	/// </summary>
	public class DebugFileOperation : IServerOperation
	{
		public string DebugFile { get; set; }

		public DebugFileOperation()
		{
			DebugFile = null;
		}

		public DebugFileOperation(string debugFile)
		{
			DebugFile = debugFile;
		}
	}
}
#endregion
