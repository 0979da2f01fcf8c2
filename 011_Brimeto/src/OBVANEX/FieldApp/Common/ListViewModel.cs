using GalaSoft.MvvmLight;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// View model for the list view; it holds no state and Initialize does nothing.
	/// </summary>
	public class ListViewModel : ViewModelBaseEx
	{
		public ListViewModel() : base("ListView")
		{
		}

		public override void Initialize(object data)
		{
		}
	}
}
