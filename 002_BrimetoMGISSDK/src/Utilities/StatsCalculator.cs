namespace Brimeto.MGISSDK.Utilities
{
	using System;
	using System.Diagnostics;

	/// <summary>
	/// A utility class to calculate a variety of statistical features detailed 
	/// in the NIST Engineering Statistics Handbook. All properties update in real
	/// time.
	/// </summary>
	public class StatsCalculator
	{
		#region Public Methods

		/// <summary>
		/// Number of data samples added.
		/// </summary>
		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// The sum of all sample values.
		/// </summary>
		public double Sum
		{
			// Deltas are stored relative to the bias, so the sum adds bias times count back.
			get { return _sumOfDeltas + _bias * _count; }
		}

		/// <summary>
		/// Average of data collected.
		/// </summary>
		public double Average
		{
			get { return _count > 0 ? _sumOfDeltas / (_count) + _bias : double.NaN; }
		}

		/// <summary>
		/// Variance of all samples from large set.
		/// </summary>
		public double Variance
		{
			get
			{
				double result = double.NaN;
				if(_count > 1)
				{
					// Sample variance with n - 1 in the denominator, computed from shifted data.
					// Example: for 2, 4 and 6 with a bias of 2, the deltas are 0, 2 and 4. This
					// gives (20 - 36/3) / 2 = 4.
					result = (_sumOfSquaredDeltas - _sumOfDeltas * _sumOfDeltas / _count) / (_count - 1);
					Debug.Assert(result >= 0);
					// Rounding can push the result slightly negative. That case returns 0.
					if( result < 0 ) result = 0;	// get rid of floating point rounding errors
				}
				return result;
			}
		}

		/// <summary>
		/// Standard deviation of all samples, sensitive to outliers, use std_deviation from the NIST
		/// Handbook to eliinate outliers with the quartile test.
		/// </summary>
		public double StandardDeviation
		{
			get 
			{
				double result = Variance;
				if(!double.IsNaN(result))
				{
					result = Math.Sqrt(Math.Abs(result));
				}
				return result;
			}
		}
		#endregion

		/// <summary>
		/// Add a value from a sample
		/// </summary>
		/// <param name="value">Value</param>
		public void Add(double value)
		{
			if( _count == 0 )
			{
				// Since we sum the squares and deltas, add a bias
				// to avoid floating point exceptions due to large numbers
				_bias = value;
			}

			double delta = value - _bias;

			_sumOfDeltas += delta;
			_sumOfSquaredDeltas += (delta * delta);
			_count += 1;
		}

		/// <summary>
		/// Remove a sample from the collected statistics.
		/// </summary>
		/// <param name="value">The value of the sample to be removed.</param>
		public void Delete(double value)
		{
			Debug.Assert(_count > 0);
			if ( _count > 0 )
			{
				// The bias is not reset when the count falls to zero. Later adds keep using the
				// old bias, which is still correct.
				double delta = value - _bias;

				_sumOfDeltas -= delta;
				// This assumes the value was added before. Deleting a value never added corrupts
				// every result.
				_sumOfSquaredDeltas -= (delta * delta);
				_count -= 1;
			}
			Debug.Assert(_sumOfSquaredDeltas >= 0);	// debug check for errors
		}

		/// <summary>
		/// Reset all values to start to the initial state. Essentially clearing all memory.
		/// </summary>
		public void Reset()
		{
			_bias = 0;
			_sumOfDeltas = 0;
			_sumOfSquaredDeltas = 0;
			_count = 0;
		}

		#region Private Fields
		private double _bias = 0;
		private double _sumOfDeltas = 0;
		private double _sumOfSquaredDeltas = 0;
		private int _count = 0;
		#endregion
	}
}
