using Brimeto.MGISSDK.Utilities;

namespace Brimeto.MGISSDK.Geometries
{
	#region CogoResult
	/// <summary>
	/// Result of cogo operation.
	/// </summary>
	internal enum CogoResult
	{
		/// <summary>
		/// Success, result is valid.
		/// </summary>
		Success,

		/// <summary>
		/// Maximum iteration exception. Result is not valid.
		/// </summary>
		ExceededMaxIterations,

		/// <summary>
		/// Latitude out of range. Result is not valid.
		/// </summary>
		LatitudeOutOfRange,

		/// <summary>
		/// One or more of the arguments not a number type.
		/// </summary>
		NotANumber
	}
	#endregion CogoResult
}
