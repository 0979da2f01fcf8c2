/*
 * Checks that ResumeDetector calls back on a resume and stays silent after Stop. A resume is
 * triggered by touching a per-user file, and the test counts callbacks while waiting on an event.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Utilities.Tests
{
    public class ResumeDetectorTests
    {
        // The coredll stand-in reports a resume to every queue registered for power
        // notifications when this file's modification time changes.
        private static string PowerFile()
        {
            // The Uid line of /proc/self/status is split on tabs and spaces, and its second field
            // is the real user id.
            string uid = File.ReadAllLines("/proc/self/status").First(l => l.StartsWith("Uid:")).Split(new[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
            string dir = Environment.GetEnvironmentVariable("XDG_RUNTIME_DIR");
            // The uid in the file name gives each user on one machine a separate file, and /tmp is
            // used when XDG_RUNTIME_DIR is unset or empty.
            return Path.Combine(string.IsNullOrEmpty(dir) ? "/tmp" : dir, "coredll-" + uid + "-power-resume");
        }

        private static void SignalResume()
        {
            string file = PowerFile();
            // Appending an empty string creates the file if it is missing and leaves its contents
            // unchanged.
            File.AppendAllText(file, "");
            // Setting the write time explicitly marks a change even when the append did not alter
            // the file.
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
        }

        [Fact]
        public void ResumeCallsBackUntilStopped()
        {
            int resumes = 0;
            var resumed = new AutoResetEvent(false);
            using (var detector = new ResumeDetector(() => { Interlocked.Increment(ref resumes); resumed.Set(); }))
            {
                detector.Start();
                SignalResume();
                Assert.True(resumed.WaitOne(5000));

                detector.Stop();
                // This snapshot is compared after the second signal to show no callback ran.
                int seen = resumes;
                SignalResume();
                // The earlier successful WaitOne has already reset the AutoResetEvent, so a signal
                // here could only come from a new callback.
                Assert.False(resumed.WaitOne(300));
                Assert.Equal(seen, resumes);
            }
        }
    }
}
