using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.FieldApp.Common;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The Android host's part, done once per test run: settings in memory, the host services
    /// (main thread = the calling thread, alerts recorded, a compass that reports no heading), the
    /// application controller over a temporary data folder and the receivers' own boot.
    /// </summary>
    static class Host
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public static readonly BlockingCollection<string> Alerts = new BlockingCollection<string>();

        public static string Folder { get; private set; }

        public static void Start()
        {
            lock (Lock)
            {
                if (_started)
                {
                    return;
                }

                _started = true;
                Folder = Path.Combine(Path.GetTempPath(), "fieldapp-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Folder);
                SettingsManager.Create(new MemorySettingsStore());
                SimpleIoc.Default.Register<IMainThreadInvoker>(() => new CallingThreadInvoker());
                SimpleIoc.Default.Register<IAlertService>(() => new RecordingAlertService());
                SimpleIoc.Default.Register<ICompass>(() => new SilentCompass());
                new ApplicationController(Folder);
                BranelorPositionSource.Initialize();
            }
        }

        /// <summary>
        /// Lists the Bluetooth devices (identifier, name, NMEA lines of its log file; null: no
        /// file) in the stand-in's device file.
        /// </summary>
        public static void PairDevices(params Tuple<string, string, string[]>[] devices)
        {
            var file = Path.Combine(Folder, "bluetooth-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, devices.Select(d =>
            {
                if (d.Item3 != null)
                {
                    File.WriteAllLines(Path.Combine(Folder, d.Item1 + ".nmea"), d.Item3);
                }

                return d.Item1 + ";" + d.Item2 + ";file:" + d.Item1 + ".nmea";
            }));
            Environment.SetEnvironmentVariable(BluetoothManagement.DevicesVariable, file);
        }

        public static string Nmea(string body)
        {
            int sum = body.Aggregate(0, (s, c) => s ^ c);
            return string.Format(CultureInfo.InvariantCulture, "${0}*{1:X2}", body, sum);
        }

        public static T Take<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, TimeSpan.FromSeconds(10)), "no " + typeof(T).Name);
            return item;
        }

        class CallingThreadInvoker : IMainThreadInvoker
        {
            public void InvokeOnMainThread(Action action) { action(); }
            public void BeginInvokeOnMainThread(Action action) { action(); }
        }

        class RecordingAlertService : IAlertService
        {
            public void Show(string title, string message) { Alerts.Add(message); }
            public void Show(string title, string message, Action onResponse) { Alerts.Add(message); onResponse(); }
            public void Confirm(string title, string message, Action<bool> onResponse) { Alerts.Add(message); onResponse(false); }
        }

        class SilentCompass : ICompass
        {
            public event HeadingReceivedEventHandler HeadingReceived { add { } remove { } }
            public float MagneticHeading { get { return float.NaN; } }
            public float TrueHeading { get { return float.NaN; } }
            public void StartListening() { }
            public void StopListening() { }
        }
    }
}
