/*
 * A velocity solution: East, North and Up components, a heading with a lock flag and an unlocked
 * heading, and speed. IsValid starts false and every number starts at zero.
 */
namespace GNSSServerProxy.ActiveGNSS
{
	public class Velocity
	{
		public Velocity()
		{
			IsValid = false;
			East = 0.0;
			North = 0.0;
			Up = 0.0;
			Heading = 0.0;
			HeadingIsLocked = false;
			UnlockedHeading = 0.0;
			VelocityMS = 0.0;
		}

		public bool IsValid { get; set; }
		public double East { get; set; }
		public double North { get; set; }
		public double Up { get; set; }
		public double Heading { get; set; }
		public bool HeadingIsLocked { get; set; }
		public double UnlockedHeading { get; set; }
		public double VelocityMS { get; set; }
	}
}
