using System;
using System.IO;
using Brimeto.MGISSDK.Utilities;
using Microsoft.Win32;
using Xunit;

namespace Brimeto.MGISSDK.Utilities.Tests
{
    public class UpdateManagerTests
    {
        /// <summary>
        /// The field system's update file names a higher level than the app's: a software update is
        /// found. The last prompt was just now, so the check runs without a dialog.
        /// </summary>
        [Fact]
        public void AnUpdateIsFoundOnlyWhenTheSettingsFolderNamesAHigherLevel()
        {
            string folder = Path.Combine(Path.GetTempPath(), "update-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                UpdateManager manager = new UpdateManager(new Version(2, 1, 0, 0), "UpdateManagerTests", folder);
                DateTime? shown;
                Assert.False(manager.CheckForUpdatesAndPromptUserToInstall(1, false, DateTime.Now, out shown));
                Assert.False(manager.SoftwareUpdateAvailable);

                File.WriteAllText(Path.Combine(folder, "Update.txt"),
                    "SoftwareUpdateLevel=2.2.0.0\nAllowSoftwareUpdatesViaComms=true\nThereAreJobsOrDataToReturn=false\n");
                Assert.False(manager.CheckForUpdatesAndPromptUserToInstall(1, false, DateTime.Now, out shown));
                Assert.True(manager.SoftwareUpdateAvailable);
                Assert.Equal(new Version(2, 2, 0, 0), manager.NewUpdateLevel);
                Assert.Null(shown);
            }
            finally
            {
                Directory.Delete(folder, true);
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brimeto\UpdateManagerTests", false);
            }
        }
    }
}
