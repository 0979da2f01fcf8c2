// Stand-in for the class objects of the geodetic COM servers: ole32's stand-in asks GetClassObject for the classes listed in CoordinateSystemComponents.comreg.
using System;
using System.Runtime.InteropServices;

namespace CoordinateSystemComponents
{
	[ComImport, Guid("B196B28F-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClassFactory2
	{
		void CreateInstance(IntPtr outer, ref Guid iid, IntPtr instance);
		void LockServer(int doLock);
		void GetLicInfo(IntPtr licenseInfo);
		void RequestLicKey(int reserved, IntPtr key);
		void CreateInstanceLic([MarshalAs(UnmanagedType.Interface)] object outer, [MarshalAs(UnmanagedType.Interface)] object reserved,
			ref Guid iid, [MarshalAs(UnmanagedType.BStr)] string key, [MarshalAs(UnmanagedType.Interface)] out object instance);
	}

	public static class ClassObjects
	{
		/// <summary>
		/// The IUnknown of the class factory for a class of this assembly marked with the GUID,
		/// or zero.
		/// </summary>
		public static IntPtr GetClassObject(Guid clsid)
		{
			foreach (Type type in typeof(ClassObjects).Assembly.GetTypes())
				if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(GuidAttribute), false) && type.GUID == clsid)
					return Marshal.GetIUnknownForObject(new ClassFactory(type));
			return IntPtr.Zero;
		}

		/// <summary>
		/// A new object of the class, made through COM.
		/// </summary>
		internal static object CreateInstance(Guid clsid)
		{
			Guid iid = IID_IUnknown;
			object instance;
			Marshal.ThrowExceptionForHR(CoCreateInstance(ref clsid, IntPtr.Zero, CLSCTX_INPROC_SERVER, ref iid, out instance));
			return instance;
		}

		private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
		private const int CLSCTX_INPROC_SERVER = 0x1;

		[DllImport("ole32.dll")]
		private static extern int CoCreateInstance(ref Guid clsid, IntPtr outer, int context, ref Guid iid,
			[MarshalAs(UnmanagedType.IUnknown)] out object instance);
	}

	/// <summary>
	/// Makes objects of one class. The components need no licence here: the factory makes no key
	/// and the key a caller passes is not looked at.
	/// </summary>
	internal class ClassFactory : IClassFactory2
	{
		private readonly Type _type;

		public ClassFactory(Type type)
		{
			_type = type;
		}

		public void CreateInstance(IntPtr outer, ref Guid iid, IntPtr instance)
		{
			Marshal.WriteIntPtr(instance, Marshal.GetIUnknownForObject(Activator.CreateInstance(_type)));
		}

		public void LockServer(int doLock)
		{
		}

		public void GetLicInfo(IntPtr licenseInfo)
		{
			throw new NotImplementedException();
		}

		public void RequestLicKey(int reserved, IntPtr key)
		{
			throw new NotImplementedException();
		}

		public void CreateInstanceLic(object outer, object reserved, ref Guid iid, string key, out object instance)
		{
			instance = Activator.CreateInstance(_type);
		}
	}
}
