/*
 * Gives each view model a fixed key string from its constructor, an alert service looked up on
 * each access, and an Initialize step that subclasses must provide.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public abstract class ViewModelBaseEx : ViewModelBase, IViewModelBase
	{
		public string Key
		{
			get
			{
				return _key;
			}
		}
		public ViewModelBaseEx(string key)
		{
			_key = key;
		}
		public IAlertService AlertService
		{
			get
			{
				return Services.Get<IAlertService>();
			}
		}

		public abstract void Initialize(object data);

		private string _key;
	}
}
