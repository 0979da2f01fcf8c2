/*
 * Server operation carrying three PPA settings: a baseline length, an elevation mask and whether
 * GLONASS is used.
 */
namespace GNSSServerProxy.Operations
{
	public class SetPPAInfoOperation : IServerOperation
	{
		public double BaselineLength { get; set; }
		public double ElevationMask { get; set; }
		public bool UseGLONASS { get; set; }

		/// <summary>
		/// Sets the same zero and false values the properties would hold by default anyway.
		/// </summary>
		public SetPPAInfoOperation()
		{
			BaselineLength = 0.0;
			ElevationMask = 0.0;
			UseGLONASS = false;
		}

		public SetPPAInfoOperation(double baselineLength, double elevationMask, bool useGLONASS)
		{
			BaselineLength = baselineLength;
			ElevationMask = elevationMask;
			UseGLONASS = useGLONASS;
		}
	}
}
