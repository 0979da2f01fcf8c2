namespace Brimeto.OBVANEX.FieldApp.Common.Utilities
{
	/// <summary>
	/// A part of a total, such as the features shown of all features.
	/// </summary>
	public class Ratio<T>
	{
		public Ratio(T of, T total)
		{
			Of = of;
			Total = total;
		}

		public T Of { get; private set; }

		public T Total { get; private set; }
	}
}
