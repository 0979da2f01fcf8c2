namespace Brimeto.MGISSDK.Positions {

	#region enum AccuracyType

	/// <summary>
	/// types of positional accuracy
	/// </summary>
	public enum AccuracyType
	{
		/// <summary>
		/// 68%% confidence
		/// </summary>
		HorizontalCEA,

		/// <summary>
		/// 68%% confidence
		/// </summary>
		VerticalCEA,

		/// <summary>
		/// 50%% confidence
		/// </summary>
		HorizontalPPA,

		/// <summary>
		/// 50%% confidence
		/// </summary>
		VerticalPPA,

		/// <summary>
		/// depends on manner
		/// </summary>
		HorizontalBest,

		RealTime
	}

	#endregion
}
