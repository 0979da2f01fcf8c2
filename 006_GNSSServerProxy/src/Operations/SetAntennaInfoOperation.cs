/*
 * Server operation carrying an antenna code, ID and height, which default to null, -1 and zero.
 */
namespace GNSSServerProxy.Operations
{
	public class SetAntennaInfoOperation : IServerOperation
	{
		public string AntennaCode { get; set; }
		public int AntennaID { get; set; }
		public double Height { get; set; }

		public SetAntennaInfoOperation()
		{
			AntennaCode = null;
			AntennaID = -1;
			Height = 0.0;
		}

		public SetAntennaInfoOperation(string antennaCode, int antennaID, double height)
		{
			AntennaCode = antennaCode;
			AntennaID = antennaID;
			Height = height;
		}
	}
}
