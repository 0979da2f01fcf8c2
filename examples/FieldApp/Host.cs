using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.OBVANEX.FieldApp.Maps;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.IFolderProvider;

namespace FieldApp
{
    /// <summary>
    /// The settings store of the host: one "key=value" line a setting in a text file, written on
    /// every change. A text setting never written and without a default reads as empty text.
    /// </summary>
    public class FileSettingsStore : ISettingsStore
    {
        private readonly string _fileName;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly Dictionary<string, object> _defaults = new Dictionary<string, object>();

        public FileSettingsStore(string fileName)
        {
            _fileName = fileName;
            if (File.Exists(fileName))
            {
                foreach (string line in File.ReadAllLines(fileName))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                        _values[line.Substring(0, separator)] = Unescape(line.Substring(separator + 1));
                }
            }
        }

        public void SetDefaults(object[] keys, object[] values)
        {
            for (int i = 0; i < keys.Length; i++)
                _defaults[(string)keys[i]] = values[i];
        }

        public void Save(string name, int value) { Save(name, value.ToString()); }

        public void Save(string name, bool value) { Save(name, value.ToString()); }

        public void Save(string name, string value)
        {
            lock (_values)
            {
                _values[name] = value ?? string.Empty;
                File.WriteAllLines(_fileName, _values.Select(pair => pair.Key + "=" + Escape(pair.Value)));
            }
        }

        public int Load(string name, int defaultValue)
        {
            int value;
            return int.TryParse(Load(name, (string)null), out value) ? value : defaultValue;
        }

        public bool Load(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Load(name, (string)null), out value) ? value : defaultValue;
        }

        public string Load(string name, string defaultValue)
        {
            lock (_values)
            {
                string value;
                return _values.TryGetValue(name, out value) ? value : defaultValue ?? string.Empty;
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string value)
        {
            return value.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\\\", "\\");
        }
    }

    /// <summary>
    /// The main thread of the console: actions posted from other threads wait in a queue until the
    /// console loop runs them.
    /// </summary>
    public class ConsoleMainThread : IMainThreadInvoker
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly int _threadId = Thread.CurrentThread.ManagedThreadId;

        public void InvokeOnMainThread(Action action)
        {
            if (Thread.CurrentThread.ManagedThreadId == _threadId)
            {
                action();
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                _queue.Add(() => { try { action(); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            _queue.Add(action);
        }

        /// <summary>
        /// Runs the queued actions, waiting up to the given time for more.
        /// </summary>
        public void RunQueued(int milliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            Action action;
            do
            {
                int left = Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                while (_queue.TryTake(out action, left))
                {
                    action();
                    left = Math.Max(0, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                }
            }
            while (DateTime.UtcNow < end);
        }
    }

    /// <summary>
    /// Alerts are printed; a confirmation takes its answer (yes or no) from the next input line.
    /// </summary>
    public class ConsoleAlertService : IAlertService
    {
        private readonly ConsoleView _view;

        public ConsoleAlertService(ConsoleView view)
        {
            _view = view;
        }

        public void Show(string title, string message)
        {
            Show(title, message, null);
        }

        public void Show(string title, string message, Action onResponse)
        {
            Console.WriteLine("ALERT " + title + ": " + message);
            if (onResponse != null)
                onResponse();
        }

        public void Confirm(string title, string message, Action<bool> onResponse)
        {
            Console.WriteLine("CONFIRM " + title + ": " + message + " [yes/no]");
            string answer = _view.ReadLine();
            Console.WriteLine("> " + answer);
            onResponse(answer != null && answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// The host's choice of receiver: a puck of the device catalog, remembered in the settings and
    /// connected at once. A desktop has no internal receiver, nor the SSI receivers' driver
    /// (stubs/Ssi refuses its licence): those choices leave the app without positions.
    /// </summary>
    public class ConsolePositionSourceSelector : IPositionSourceSelector
    {
        public bool IsUsingInternal { get; private set; }

        public void SelectInternalPositionSource()
        {
            Select(new BranelorPositionSource(), null);
            IsUsingInternal = true;
        }

        public void SelectBranelorPositionSource(DeviceInfo deviceInfo)
        {
            var device = Services.Get<Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog.IDeviceCatalog>().Create(deviceInfo.Identifier);
            var source = new BranelorPositionSource { Device = device };
            Select(source, deviceInfo);
            source.Connect();
        }

        public void SelectSsiPositionSource(DeviceInfo deviceInfo)
        {
            SelectInternalPositionSource();
        }

        public void SelectSsiPositionSourceBlueBottle()
        {
            SelectInternalPositionSource();
        }

        private void Select(BranelorPositionSource source, DeviceInfo deviceInfo)
        {
            var previous = ApplicationController.Instance.PositionSource as BranelorPositionSource;
            if (previous != null && previous.IsConnected)
                previous.Disconnect();
            IsUsingInternal = false;
            SettingsManager.Instance.PositionSourceDeviceInfo = deviceInfo;
            ApplicationController.Instance.PositionSource = source;
        }
    }

    public class ConsoleSystemInformation : ISystemInformation
    {
        private readonly string _folder;

        public ConsoleSystemInformation(string folder)
        {
            _folder = folder;
        }

        public long FreeHardDiskSpace
        {
            get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_folder))).AvailableFreeSpace; }
        }

        public long HardDiskCapacity
        {
            get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_folder))).TotalSize; }
        }
    }

    /// <summary>
    /// A desktop has no compass: the headings stay 0.
    /// </summary>
    public class NoCompass : ICompass
    {
        public event HeadingReceivedEventHandler HeadingReceived;

        public float MagneticHeading { get { return 0; } }

        public float TrueHeading { get { return 0; } }

        public void StartListening() { }

        public void StopListening() { }
    }

    /// <summary>
    /// The host's id of this machine, for an inspector device's sign-in.
    /// </summary>
    public class MachineIdentification : IHardwareIdentification
    {
        public string GetHardwareId()
        {
            return Environment.MachineName;
        }
    }

    /// <summary>
    /// The map page is a renderer this host does not have: each script handed to it is printed,
    /// and "js &lt;callback-url&gt;" raises the page's callback.
    /// </summary>
    public class ConsoleJavaScriptHost : IJavaScriptHost
    {
        public event JavaScriptCallbackEventHandler Callback;

        public string InvokeScript(string script)
        {
            Console.WriteLine("SCRIPT " + script);
            return string.Empty;
        }

        public void RaiseCallback(string url)
        {
            if (Callback != null)
                Callback(url);
        }
    }

    /// <summary>
    /// The folder the form elements keep their text history in.
    /// </summary>
    public class PenmapSettings : IFolderProvider, IPenmap
    {
        public PenmapSettings(string folder)
        {
            Settings = folder;
            Directory.CreateDirectory(folder);
        }

        public string Settings { get; private set; }

        public string LastTemplateName { get { return string.Empty; } }
    }
}
