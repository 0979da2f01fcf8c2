/*
 * Orders job list items by their JobName with an alphanumeric comparison, so the default job sorts
 * by its localized label.
 */
using System.Collections.Generic;
using Brimeto.OBVANEX.FieldApp.Common.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class JobListComparer : IComparer<JobListItem>
	{
		readonly AlphaNumericComparer _comparer = new AlphaNumericComparer();

		public int Compare(JobListItem j1, JobListItem j2)
		{
			return _comparer.Compare(j1.JobName, j2.JobName);
		}
	}
}
