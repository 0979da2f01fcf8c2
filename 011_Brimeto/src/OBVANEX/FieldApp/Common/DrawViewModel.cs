/*
 * Carries a file name from the caller into the draw screen: Initialize expects a DrawViewModelData
 * and copies its Filename.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class DrawViewModelData
	{
		public string Filename
		{
			get;
			set;
		}
	}

	public class DrawViewModel : ViewModelBaseEx
	{
		public string Filename
		{
			get;
			set;
		}

		public DrawViewModel()
			: base("DrawView")
		{
		}

		public override void Initialize(object data)
		{
			// Any other argument type fails this cast.
			DrawViewModelData drawViewModelData = (DrawViewModelData)data;
			this.Filename = drawViewModelData.Filename;
		}
	}
}
