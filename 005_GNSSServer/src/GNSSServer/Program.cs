/*
 * Sets up file logging in a folder under the user's documents folder, then uses a named mutex so
 * that a second start of the server only logs and exits. The first instance checks that the proxy
 * assembly, this assembly and the ActiveGNSS COM component all report the same version, and it
 * logs and stops on a mismatch. It then runs the connection manager until ManageConnection
 * returns, logs any exception as fatal, and closes the mutex.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using GalneNix.Win32;
using GNSSServerProxy;
using Interop.ActiveGNSS;
using  System.Runtime.InteropServices;

namespace GNSSServer
{
    class Program
    {
        static void Main(string[] args)
        {
            StringBuilder documentsFolder = new StringBuilder(256);
            Native.SHGetSpecialFolderPath(IntPtr.Zero,
                documentsFolder,
                (int)Native.CSIDL.CSIDL_PERSONAL,
                false);

			// Falls back to the assembly name when no AssemblyTitleAttribute is present; the
			// resulting title names both the log folder and the log file.
			string title = Assembly.GetExecutingAssembly().GetName().Name;
			object[] nameAttributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
			if (nameAttributes.Length > 0)
			{
				AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)nameAttributes[0];
				title = titleAttribute.Title;
			}

			string logFolder = Path.Combine(documentsFolder.ToString(), title);
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            string logFile = Path.Combine(logFolder, title + ".log");
            Logger.Instance = new FileLogger(logFile);

            // The mutex is named after the assembly name, not the title, and createdNew reports
            // whether this process created it.
            bool createdNew = false;
            NamedMutex namedMutex = new NamedMutex(true,
                Assembly.GetExecutingAssembly().GetName().Name,
                out createdNew);

            if (!createdNew)
            {
                Logger.Instance.LogDebug("Server instance is already running.");
            }
            else
            {
                // check for component version mismatch
                Version referenceVersion = null;
                foreach (Assembly asm in new Assembly[] 
                { 
                    AssemblyInfo.Assembly,
                    Assembly.GetExecutingAssembly()
                })
                {
                    Logger.Instance.LogDebug(string.Format("{0}: {1}",
                        asm.GetName().Name,
                        asm.GetName().Version.ToString()));
                    if (null == referenceVersion)
                    {
                        referenceVersion = asm.GetName().Version;
                        continue;
                    }
                    if (asm.GetName().Version.CompareTo(referenceVersion) != 0)
                    {
                        Logger.Instance.LogDebug(
                            string.Format("Version mismatch detected in {0}.dll",
                            asm.GetName().Name));
                        return;
                    }
                }

                GNSSReceiver receiver = new GNSSReceiver();
                string receiverVersion = receiver.Version;
                // The receiver is created only to read its version string, so it is released at
                // once.
                Marshal.ReleaseComObject(receiver);
                receiver = null;
                Logger.Instance.LogDebug(string.Format("ActiveGNSS: {0}",
                    receiverVersion));
                // The comparison is between strings, so the COM component must report its version
                // in exactly the form this assembly's Version.ToString produces.
                if (receiverVersion != Assembly.GetExecutingAssembly().GetName().Version.ToString())
                {
                    Logger.Instance.LogDebug(
                        "Version mismatch detected in ActiveGNSS.dll");
                    return;
                }
                
                try
                {
                    ConnectionManager manager = new ConnectionManager();
                    manager.ManageConnection();
                    manager.Dispose();
                    manager = null;
                }
                catch (Exception exc)
                {
                    Logger.Instance.LogFatal(exc);
                }
                namedMutex.Close();
            }
        }
    }
}
