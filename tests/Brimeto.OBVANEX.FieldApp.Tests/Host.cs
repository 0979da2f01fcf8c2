using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimeto.BRANELOR.GalneNix.CoralReef.Connections.Bluetooth;
using Brimeto.MGISSDK.Utilities;
using Brimeto.Penmap.Core.Model.Interfaces;
using Brimeto.Penmap.Core.Utils;
using Brimeto.Penmap.Core.Utils.Interfaces;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.IFolderProvider;
using Brimeto.OBVANEX.FieldApp.Common;
using GalaSoft.MvvmLight.Ioc;
using Xunit;

// The tests share the app's singletons (controller, settings, services), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    /// <summary>
    /// The Android host's part: settings in memory, the host services (main thread = the calling
    /// thread, alerts recorded, a compass the tests turn, the element set's folders and
    /// translations), the application controller over a temporary data folder and the receivers'
    /// own boot. Done again when another test class booted the app its own way (FieldAppTests).
    /// </summary>
    static class Host
    {
        private static readonly object Lock = new object();
        private static ApplicationController _controller;

        public static readonly BlockingCollection<string> Alerts = new BlockingCollection<string>();

        public static readonly TestCompass Compass = new TestCompass();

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
                if (_controller != null && ApplicationController.Instance == _controller && SimpleIoc.Default.IsRegistered<ICompass>()
                    && SimpleIoc.Default.GetInstance<ICompass>() == Compass)
                {
                    return;
                }

                Log.Instance = new NullLogger();

                if (_controller != null)
                {
                    _controller.SyncManager.Dispose();
                    _controller.ConnectionMonitor.Dispose();
                    _controller.MapCacheDownloader.Dispose();
                }

                Folder = Path.Combine(Path.GetTempPath(), "fieldapp-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Folder);
                SettingsManager.Create(new MemorySettingsStore());
                SimpleIoc.Default.Reset();
                SimpleIoc.Default.Register<IMainThreadInvoker>(() => new CallingThreadInvoker());
                SimpleIoc.Default.Register<IAlertService>(() => new RecordingAlertService());
                SimpleIoc.Default.Register<ICompass>(() => Compass);
                DependencyManager.Register<IFolderProvider>(new PenmapFolders());
                DependencyManager.Register<IPenmap>(new PenmapFolders());
                DependencyManager.Register<ITranslationManager>(new TranslationManager());
                _controller = new ApplicationController(Folder);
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

        /// <summary>
        /// Reports no heading (NaN) until a test turns it.
        /// </summary>
        public class TestCompass : ICompass
        {
            private float _trueHeading = float.NaN;

            public event HeadingReceivedEventHandler HeadingReceived;
            public float MagneticHeading { get { return _trueHeading; } }
            public float TrueHeading { get { return _trueHeading; } }
            public void StartListening() { }
            public void StopListening() { }

            public void Turn(float trueHeading)
            {
                _trueHeading = trueHeading;
                var handler = HeadingReceived;
                if (handler != null)
                {
                    handler(trueHeading, trueHeading);
                }
            }
        }
    }
}
