using System;
using System.Collections.Generic;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Orders text as people read it: runs of digits compare by their value, so "Task 9" comes
	/// before "Task 10"; other characters compare ignoring case.
	/// </summary>
	public class AlphaNumericComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			if (x == null || y == null)
				return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);

			int i = 0;
			int j = 0;
			while (i < x.Length && j < y.Length)
			{
				if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
				{
					int startX = i;
					int startY = j;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					string digitsX = x.Substring(startX, i - startX).TrimStart('0');
					string digitsY = y.Substring(startY, j - startY).TrimStart('0');
					int result = digitsX.Length != digitsY.Length
						? digitsX.Length.CompareTo(digitsY.Length)
						: string.CompareOrdinal(digitsX, digitsY);
					if (result != 0)
						return result;
				}
				else
				{
					int result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
					if (result != 0)
						return result;
					i++;
					j++;
				}
			}
			return (x.Length - i).CompareTo(y.Length - j);
		}
	}
}
