using System.Collections.Generic;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Orders the feature list by the chosen column; rows that tie keep their creation order.
	/// Layer and label texts compare alphanumerically, so "H-9" comes before "H-10".
	/// </summary>
	public class FeatureListComparer : IComparer<FeatureListItem>
	{
		readonly AlphaNumericComparer _comparer = new AlphaNumericComparer();
		readonly FeatureSortOrder _sortOrder;

		public FeatureListComparer(FeatureSortOrder sortOrder)
		{
			_sortOrder = sortOrder;
		}

		public int Compare(FeatureListItem f1, FeatureListItem f2)
		{
			int result = 0;
			switch (_sortOrder)
			{
				case FeatureSortOrder.Layer:
					result = _comparer.Compare(f1.Layer, f2.Layer);
					break;
				case FeatureSortOrder.Label1:
					result = _comparer.Compare(f1.Label1, f2.Label1);
					break;
				case FeatureSortOrder.Label2:
					result = _comparer.Compare(f1.Label2, f2.Label2);
					break;
				case FeatureSortOrder.Distance:
					result = f1.Distance.CompareTo(f2.Distance);
					break;
				case FeatureSortOrder.Status:
					result = f1.FeatureStatus.CompareTo(f2.FeatureStatus);
					break;
			}
			return result != 0 ? result : f1.SequenceNumber.CompareTo(f2.SequenceNumber);
		}
	}
}
