/*
 * Builds a multi-line report of the device's Android build properties plus the executing
 * assembly's version. It writes that report to the shared log at info level when a log instance
 * exists.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class SystemInfoLogger
	{
		public static string GetSystemInfo()
		{
			// Each placeholder index matches the argument order below, 0 to 21. Adding a field
			// means adding both a label line and an argument at the same position.
			return string.Format("System Info:\n" +
				"BOARD         : {0}\n" +
				"BOOTLOADER    : {1}\n" +
				"BRAND         : {2}\n" +
				"CPU_ABI       : {3}\n" +
				"CPU_ABI2      : {4}\n" +
				"DEVICE        : {5}\n" +
				"DISPLAY       : {6}\n" +
				"FINGERPRINT   : {7}\n" +
				"HARDWARE      : {8}\n" +
				"HOST          : {9}\n" +
				"ID            : {10}\n" +
				"MANUFACTURER  : {11}\n" +
				"MODEL         : {12}\n" +
				"PRODUCT       : {13}\n" +
				"SERIAL        : {14}\n" +
				"TAGS          : {15}\n" +
				"TYPE          : {16}\n" +
				"USER          : {17}\n" +
				"VERSION       :\n" +
				"  CODENAME    : {18}\n" +
				"  INCREMENTAL : {19}\n" +
				"  RELEASE     : {20}\n" +
				"APP VERSION   : {21}\n",
				Android.OS.Build.Board,
				Android.OS.Build.Bootloader,
				Android.OS.Build.Brand,
				Android.OS.Build.CpuAbi,
				Android.OS.Build.CpuAbi2,
				Android.OS.Build.Device,
				Android.OS.Build.Display,
				Android.OS.Build.Fingerprint,
				Android.OS.Build.Hardware,
				Android.OS.Build.Host,
				Android.OS.Build.Id,
				Android.OS.Build.Manufacturer,
				Android.OS.Build.Model,
				Android.OS.Build.Product,
				Android.OS.Build.Serial,
				Android.OS.Build.Tags,
				Android.OS.Build.Type,
				Android.OS.Build.User,
				Android.OS.Build.VERSION.Codename,
				Android.OS.Build.VERSION.Incremental,
				Android.OS.Build.VERSION.Release,
				System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}

		public static void LogSystemInfo()
		{
			// Without a log instance, nothing is built or written.
			if (Brimeto.MGISSDK.Utilities.Log.Instance != null)
			{
				string systemInfo = GetSystemInfo();
				Brimeto.MGISSDK.Utilities.Log.Instance.Info(systemInfo);
			}
		}
	}
}
