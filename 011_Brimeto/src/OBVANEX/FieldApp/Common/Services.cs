using GalaSoft.MvvmLight.Ioc;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The app's service locator: the host services and the view models registered in
	/// SimpleIoc.Default.
	/// </summary>
	public static class Services
	{
		public static T Get<T>()
		{
			return SimpleIoc.Default.GetInstance<T>();
		}

		public static T Get<T>(string key)
		{
			return SimpleIoc.Default.GetInstance<T>(key);
		}
	}
}
