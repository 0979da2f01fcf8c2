/*
 * Server operation carrying the path of a file to replay; the path is null when built without one.
 */
namespace GNSSServerProxy.Operations
{
	public class ReplayFileOperation : IServerOperation
	{
		public string ReplayFile { get; set; }

		public ReplayFileOperation()
		{
			ReplayFile = null;
		}

		public ReplayFileOperation(string replayFile)
		{
			ReplayFile = replayFile;
		}
	}
}
