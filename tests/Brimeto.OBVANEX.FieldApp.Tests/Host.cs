using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth;
using Brimeto.MGISSDK.Utilities;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.IFolderProvider;
using Brimeto.OBVANEX.FieldApp.Common;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The Android host's part, done once per test run: settings in memory, the host services
    /// (main thread = the calling thread, alerts recorded, a compass that reports no heading, the
    /// element set's folders), the
    /// application controller over a temporary data folder and the receivers' own boot.
    /// </summary>
    static class Host
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public static readonly BlockingCollection<string> Alerts = new BlockingCollection<string>();

        public static string Folder { get; private set; }

        /// <summary>
        /// Also forgets the alerts of earlier tests.
        /// </summary>
        public static void Start()
        {
            lock (Lock)
            {
                string alert;
                while (Alerts.TryTake(out alert)) { }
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
                DependencyManager.Register<IFolderProvider>(new PenmapFolders());
                DependencyManager.Register<IPenmap>(new PenmapFolders());
                new ApplicationController(Folder);
                BranelorPositionSource.Initialize();
            }
        }

        /// <summary>
        /// Lists the Bluetooth devices (identifier, name, source) in the stand-in's device file.
        /// </summary>
        public static void PairDevices(params Tuple<string, string, string>[] devices)
        {
            var file = Path.Combine(Folder, "bluetooth-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(file, devices.Select(d => d.Item1 + ";" + d.Item2 + ";" + d.Item3));
            Environment.SetEnvironmentVariable(BluetoothManagement.DevicesVariable, file);
        }

        /// <summary>
        /// A device source that is an NMEA log file holding the lines.
        /// </summary>
        public static string LogFile(params string[] lines)
        {
            var name = Guid.NewGuid().ToString("N") + ".nmea";
            File.WriteAllLines(Path.Combine(Folder, name), lines);
            return "file:" + name;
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

        class PenmapFolders : IFolderProvider, IPenmap
        {
            public string Settings { get { return Folder; } }
            public string LastTemplateName { get { return ""; } }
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
