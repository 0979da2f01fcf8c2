/*
 * Server operation carrying a data collector's ID and serial number as strings, both null when
 * built with no arguments.
 */
namespace GNSSServerProxy.Operations
{
	public class SetDataCollectorInfoOperation : IServerOperation
	{
		public string ID { get; set; }
		public string SerialNumber { get; set; }

		public SetDataCollectorInfoOperation()
		{
			ID = null;
			SerialNumber = null;
		}

		public SetDataCollectorInfoOperation(string id, string serialNumber)
		{
			ID = id;
			SerialNumber = serialNumber;
		}
	}
}
