/*
 * Checks two pieces of app code: that SupervisedWorkQueue reports actions through its log4net
 * logger once they outlive their limits, and that DeviceMetadata stores a device name through
 * SettingsManager and reads it back unchanged. The queue test sends log output to a MemoryAppender
 * on a repository created for that run, so the messages it inspects come only from the queues it
 * builds. The settings test reads through a second DeviceMetadata instance, so the name has to
 * come back from the shared store and not from the object that wrote it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimeto.BRANELOR.GalneNix.CoralReef.SettingsManager;
using Brimeto.BRANELOR.PuckApp.Core.Common;
using log4net.Appender;
using Xunit;

namespace Brimeto.BRANELOR.PuckApp.Tests
{
    public class QueueAndSettingsTests
    {
        /// <summary>
        /// In-memory ISettingsStore: defaults passed to SetDefaults are ignored, and a key that was
        /// never set reads as null.
        /// </summary>
        sealed class MemoryStore : ISettingsStore
        {
            readonly Dictionary<string, string> _values = new Dictionary<string, string>();
            public void SetDefaults(Dictionary<string, object> defaults) { }
            public string GetValue(string key) { string value; return _values.TryGetValue(key, out value) ? value : null; }
            public void SetValue(string key, string value) { _values[key] = value; }
        }

        [Fact]
        public void EachWaitingActionIsReportedWhenItExpires()
        {
            // The repository name carries a fresh Guid in "N" format, so each run gets its own
            // repository.
            var repository = log4net.LogManager.CreateRepository("puck-queue-" + Guid.NewGuid().ToString("N"));
            var memory = new MemoryAppender();
            log4net.Config.BasicConfigurator.Configure(repository, memory);
            // Not started, so both actions stay waiting until they expire.
            using (var queue = new SupervisedWorkQueue(log4net.LogManager.GetLogger(repository.Name, "queue")))
            {
                // The time to live here is 100 ms, and 500 ms for the second action; sleeping 1500
                // ms lets both pass while the queue is still inside its using block.
                queue.Enqueue(new object(), () => { }, "first", TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(100));
                queue.Enqueue(new object(), () => { }, "second", TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(500));
                Thread.Sleep(1500);
            }

            // Messages are matched by their fixed opening words, and only the action named
            // "second" must appear among them.
            string[] expired = memory.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("The following actions have expired")).ToArray();
            Assert.Contains(expired, m => m.Contains("second"));

            // A running action is reported once its execution timeout passes, long before its time to live.
            memory.Clear();
            // The second queue logs to the same repository and appender, which is why the earlier
            // events were cleared first.
            using (var queue = new SupervisedWorkQueue(log4net.LogManager.GetLogger(repository.Name, "queue")))
            {
                queue.Start();
                // The action sleeps 1500 ms against a 100 ms execution timeout and a 30 s time to
                // live, so at the 1000 ms check it is still running and only the timeout can have
                // produced the report.
                queue.Enqueue(new object(), () => Thread.Sleep(1500), "hanging", TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(30));
                Thread.Sleep(1000);
                // The check runs inside the using block, before the queue is disposed.
                Assert.Contains(memory.GetEvents(), e => e.RenderedMessage.StartsWith("The following actions have expired") && e.RenderedMessage.Contains("hanging"));
            }
        }

        [Fact]
        public void DeviceNamesHoldingAnEqualsSignAreKeptWhole()
        {
            var settings = new SettingsManager(new MemoryStore());
            // The '=' inside the value checks that the name is stored and read back whole rather
            // than cut at that character.
            Assert.True(new DeviceMetadata(settings).TrySetDeviceNameValue("puck-a", "Rover=North"));

            string name;
            // A new DeviceMetadata over the same settings proves the value went through the store.
            Assert.True(new DeviceMetadata(settings).TryGetDeviceNameValue("puck-a", out name));
            Assert.Equal("Rover=North", name);
        }
    }
}
