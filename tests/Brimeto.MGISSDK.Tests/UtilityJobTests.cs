/*
 * Tests several small utilities one at a time: string encryption round trips, polygon clipping to
 * a rectangle, a menu item bound to a command, running statistics as samples are added and
 * deleted, and the logging facade writing through log4net. Most tests build and check their own
 * objects. The log test is the only one to change shared state, the static Log.Instance, and it
 * sets it back to a NullLogger in a finally block.
 */
using System;
using System.Drawing;
using System.IO;
using Brimeto.MGISSDK.Utilities;
using log4net.Appender;
using log4net.Layout;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class UtilityJobTests
    {
        [Fact]
        public void StringEncryptorRoundTripsAndHidesTheText()
        {
            string secret = "p@ssw0rd 2012";

            string encrypted = StringEncryptor.EncryptString(secret);

            // The readable part of the secret must not appear in the ciphertext, and DecryptString
            // must undo EncryptString exactly.
            Assert.DoesNotContain("p@ssw0rd", encrypted);
            Assert.Equal(secret, StringEncryptor.DecryptString(encrypted));
            // Letters outside ASCII come back as they were.
            Assert.Equal("Kennwort für Straße", StringEncryptor.DecryptString(StringEncryptor.EncryptString("Kennwort für Straße")));
        }

        [Fact]
        public void PolygonIsClippedToTheRectangle()
        {
            var triangle = new[] { new Point(0, 0), new Point(40, 0), new Point(0, 40) };

            Point[] clipped = DrawingUtilities.ClipPolygon(triangle, new Rectangle(0, 0, 30, 30));

            // The hypotenuse x+y=40 crosses the right edge x=30 at y=10 and the top edge y=30 at
            // x=10. Only corner (0,0) lies inside, so the result is five points. Assert.Equal on
            // arrays also checks their order, starting at (0,30).
            Assert.Equal(new[] { new Point(0, 30), new Point(0, 0), new Point(30, 0), new Point(30, 10), new Point(10, 30) }, clipped);
            // Wholly outside one edge: nothing is left.
            Assert.Empty(DrawingUtilities.ClipPolygon(triangle, new Rectangle(50, 0, 30, 30)));
        }

        [Fact]
        public void MenuItemRunsItsCommandAndRaisesClick()
        {
            var clicks = new System.Collections.Generic.List<string>();
            var item = new CommandMenuItem(new Command("Log", () => clicks.Add("command")));
            item.Click += (sender, e) => clicks.Add("click");

            item.PerformClick();

            // The command's action runs before the Click handlers.
            Assert.Equal(new[] { "command", "click" }, clicks);
        }

        [Fact]
        public void StatsFollowAddedAndDeletedSamples()
        {
            var stats = new StatsCalculator();
            stats.Add(2);
            stats.Add(4);
            stats.Add(6);
            Assert.Equal(4, stats.Average, 10);
            // Samples 2, 4 and 6 have mean 4 and squared deviations 4+0+4=8. The expected 4 is
            // 8/(n-1), not 8/n.
            Assert.Equal(4, stats.Variance, 10);

            stats.Delete(6);

            Assert.Equal(3, stats.Average, 10);
            // After deleting 6 the samples are 2 and 4: mean 3, variance (1+1)/1=2, standard
            // deviation sqrt(2).
            Assert.Equal(Math.Sqrt(2), stats.StandardDeviation, 10);
        }

        [Fact]
        public void LogFacadeWritesThroughLog4netToAFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "mgissdk-log-" + Guid.NewGuid().ToString("N") + ".log");
            // A unique repository name keeps this logger apart from any log4net configuration made
            // elsewhere.
            var repository = log4net.LogManager.CreateRepository("mgissdk-test-" + Guid.NewGuid().ToString("N"));
            var appender = new FileAppender { File = file, Layout = new PatternLayout("%level %message%newline") };
            // A log4net FileAppender only opens its file once ActivateOptions has been called
            // after File and Layout are set.
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(repository, appender);
            try
            {
                Log.Instance = new Log4netLogger(log4net.LogManager.GetLogger(repository.Name, "test"));
                Log.Instance.InfoFormat("antenna {0} at {1} m", "F0", 1.5);
                Log.Instance.Error("failed", new InvalidOperationException("boom"));
            }
            finally
            {
                Log.Instance = new NullLogger();
                // Shutting down the repository closes the appender, so the file is complete before
                // it is read.
                repository.Shutdown();
            }

            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal("INFO antenna F0 at 1.5 m", lines[0]);
            Assert.Equal("ERROR failed", lines[1]);
            // The layout prints only level and message, so log4net writes the exception text on
            // later lines.
            Assert.Contains(lines, l => l.Contains("InvalidOperationException: boom"));
        }
    }
}
