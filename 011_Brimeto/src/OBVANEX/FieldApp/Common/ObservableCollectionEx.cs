using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// An observable collection whose items can be replaced all at once, with one Reset
	/// notification instead of one per item.
	/// </summary>
	public class ObservableCollectionEx<T> : ObservableCollection<T>
	{
		public void AssignItems(IEnumerable<T> items)
		{
			// The items are copied first, as they may be this collection itself.
			var newItems = new List<T>(items);
			CheckReentrancy();
			Items.Clear();
			foreach (T item in newItems)
			{
				Items.Add(item);
			}
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
