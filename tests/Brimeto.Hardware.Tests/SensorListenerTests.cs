/*
 * Checks that SensorManager delivers sensor readings replayed from a text file to the listeners
 * registered for each sensor. It also checks that a process using the manager without disposing it
 * still exits. Listener copies every delivered event under a lock on its event list and pulses
 * that lock, so the test thread can wait for a given number of deliveries. A Listener can also
 * unregister itself from inside its first callback. The replay file is named through the
 * SENSORSHARED_REPLAY environment variable before the manager instance is taken.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Brimeto.Hardware;
using Microsoft.CSharp;
using Xunit;

namespace Brimeto.Hardware.Tests
{
    public class SensorListenerTests
    {
        private class Listener : ISensorEventListener
        {
            public readonly List<SensorEvent> Events = new List<SensorEvent>();
            public readonly List<int> Accuracies = new List<int>();
            public bool UnregistersItself;

            public void OnSensorChanged(SensorEvent evt)
            {
                // Unregisters while the manager is still delivering to it; the copy below still
                // records this first event.
                if (UnregistersItself)
                    SensorManager.Instance.UnregisterListener(this);
                // The manager reuses one event object, so each delivery is copied.
                lock (Events)
                {
                    Events.Add(new SensorEvent { Sensor = evt.Sensor, Timestamp = evt.Timestamp, Values = (float[])evt.Values.Clone(), Accuracy = evt.Accuracy });
                    // Wakes the test thread waiting on this list in Monitor.Wait.
                    Monitor.PulseAll(Events);
                }
            }

            public void OnAccuracyChanged(Sensor sensor, int accuracy)
            {
                // Shares the Events lock with OnSensorChanged, so both lists change under one
                // lock.
                lock (Events)
                    Accuracies.Add(accuracy);
            }
        }

        [Fact]
        public void RegisteredListenerReceivesTheReplayedReadingsOfItsSensor()
        {
            string file = Path.Combine(Path.GetTempPath(), "brimeto-hardware-replay-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file,
                "# type, timestamp (ms), values; the replay starts with the first listener, so the\n" +
                "# readings under test come 2.3 s later, once both listeners are registered.\n" +
                "MagneticField 700 20 -5 40\n" +
                "Accelerometer 3000 0.5 -0.25 9.75\n" +
                "Gyroscope 3005 0.125 0 -0.5\n" +
                "Accelerometer 3010 0.75 -0.5 9.5\n" +
                "Accelerometer 3020 1 -0.75 9.25\n");
            Environment.SetEnvironmentVariable("SENSORSHARED_REPLAY", file);
            SensorManager manager = null;
            try
            {
                manager = SensorManager.Instance;
                Sensor accelerometer = manager.GetDefaultSensor(SensorType.Accelerometer);
                Assert.NotNull(accelerometer);
                // The replay holds no Range readings, and no default Range sensor is expected.
                Assert.Null(manager.GetDefaultSensor(SensorType.Range));

                Sensor gyroscope = manager.GetDefaultSensor(SensorType.Gyroscope);
                Listener listener = new Listener();
                Listener gyroListener = new Listener();
                // One that unregisters itself from within its first delivery, ahead of the others.
                Listener oneShot = new Listener { UnregistersItself = true };
                Assert.True(manager.RegisterListener(oneShot, accelerometer, SensorDelay.Fastest));
                Assert.True(manager.RegisterListener(gyroListener, gyroscope, SensorDelay.Fastest));
                Assert.True(manager.RegisterListener(listener, accelerometer, SensorDelay.Fastest));
                lock (listener.Events)
                {
                    // Waits up to 10 s for three accelerometer deliveries. Monitor.Wait releases
                    // the lock while waiting, so OnSensorChanged can take it. The 100 ms timeout
                    // makes the loop recheck the count and the deadline even without a pulse.
                    DateTime until = DateTime.UtcNow.AddSeconds(10);
                    while (listener.Events.Count < 3 && DateTime.UtcNow < until)
                        Monitor.Wait(listener.Events, 100);
                }
                manager.UnregisterListener(listener);
                manager.UnregisterListener(gyroListener);

                // Each listener gets only the readings of the sensor it registered.
                Assert.Equal(new long[] { 3005 }, gyroListener.Events.ConvertAll(e => e.Timestamp));
                Assert.Same(gyroscope, gyroListener.Events[0].Sensor);

                Assert.Equal(3, listener.Events.Count);
                Assert.All(listener.Events, e => Assert.Same(accelerometer, e.Sensor));
                Assert.Equal(new long[] { 3000, 3010, 3020 }, listener.Events.ConvertAll(e => e.Timestamp));
                Assert.Equal(new[] { 0.5f, -0.25f, 9.75f }, listener.Events[0].Values);
                Assert.Equal(new[] { 1f, -0.75f, 9.25f }, listener.Events[2].Values);
                // Exactly one accuracy change, high, is expected across the three accelerometer
                // readings.
                Assert.Equal(new List<int> { (int)SensorStatus.AccuracyHigh }, listener.Accuracies);
                // oneShot unregistered itself during the delivery at 3000, so it received no later
                // reading.
                Assert.Equal(new long[] { 3000 }, oneShot.Events.ConvertAll(e => e.Timestamp));
            }
            finally
            {
                // manager stays null if taking the instance threw, and the null check then skips
                // Dispose.
                manager?.Dispose();
                File.Delete(file);
            }
        }

        // A program that takes the manager and ends without disposing it.
        [Fact]
        public void AProgramThatNeverDisposesTheManagerStillEnds()
        {
            // The program is written beside the library so that the Brimeto.Hardware.dll it
            // references is found when mono runs it.
            string folder = Path.GetDirectoryName(typeof(SensorManager).Assembly.Location);
            string exe = Path.Combine(folder, "undisposed-" + Guid.NewGuid().ToString("N") + ".exe");
            CompilerParameters options = new CompilerParameters(new[] { Path.Combine(folder, "Brimeto.Hardware.dll") }, exe) { GenerateExecutable = true };
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class Program { static void Main() { System.Console.WriteLine(Brimeto.Hardware.SensorManager.Instance); } }");
            Assert.False(compiled.Errors.HasErrors);
            Process program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            try
            {
                // WaitForExit returns false if the program is still running after 10 s, which
                // fails the test.
                Assert.True(program.WaitForExit(10000));
            }
            finally
            {
                // A program that hung is killed so that its executable can be deleted.
                if (!program.HasExited)
                    program.Kill();
                File.Delete(exe);
            }
        }
    }
}
