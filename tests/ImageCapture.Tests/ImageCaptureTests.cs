using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace ImageCapture.Tests
{
    /// <summary>
    /// The test plays the field app's side of ImageCapture.exe (ImageCaptureWrapper): registry
    /// values under HKCU\Software\Brimeto\TerraFlex, then the Start event, then a wait on Finished.
    /// The named events live in a folder of this test only (XDG_RUNTIME_DIR of the coredll
    /// stand-in), which the exe inherits.
    /// </summary>
    public class ImageCaptureTests : IDisposable
    {
        private const string RegistryPath = @"Software\Brimeto\TerraFlex";
        private static readonly string[] ValueNames = { "ReviewType", "OutputFolder", "ReviewFilename", "ImageCaptureResult" };

        private readonly string _folder;
        private readonly string _outputFolder;
        private readonly string _previousRuntimeDir;
        private readonly NamedEvent _start;
        private readonly NamedEvent _finished;
        private readonly NamedEvent _exit;
        private Process _exe;

        public ImageCaptureTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "ImageCapture.Tests-" + Guid.NewGuid().ToString("N"));
            _outputFolder = Path.Combine(_folder, "out");
            Directory.CreateDirectory(_outputFolder);
            _previousRuntimeDir = Environment.GetEnvironmentVariable("XDG_RUNTIME_DIR");
            Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", _folder);

            bool createdNew;
            _start = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Start", out createdNew);
            _finished = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Finished", out createdNew);
            _exit = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Exit", out createdNew);
        }

        public void Dispose()
        {
            if (_exe != null && !_exe.HasExited)
            {
                _exe.Kill();
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath, true))
            {
                if (key != null)
                {
                    foreach (string name in ValueNames)
                    {
                        key.DeleteValue(name, false);
                    }
                }
            }
            _start.Dispose();
            _finished.Dispose();
            _exit.Dispose();
            Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", _previousRuntimeDir);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CaptureMovesThePhotoToTheNextFreeNumberAndReportsItsPath()
        {
            string photo = WriteImage("camera.jpg");
            File.WriteAllText(Path.Combine(_outputFolder, "IMG00001.jpg"), "taken");
            SetParameters("useDeviceReview", _outputFolder, "");
            StartImageCapture(photo);

            Assert.True(RequestAndWait());

            string expected = Path.Combine(_outputFolder, "IMG00002.jpg");
            Assert.Equal("Captured=" + expected, ReadResult());
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(expected));

            _exit.Set();
            Assert.True(_exe.WaitForExit(15000));
        }

        private string WriteImage(string name)
        {
            string path = Path.Combine(_folder, name);
            using (Bitmap bitmap = new Bitmap(32, 24))
            {
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        // Written through a key that is closed at once: Mono's registry reaches the file (and so
        // the other process) when the key is closed.
        private static void SetParameters(string reviewType, string outputFolder, string reviewFilename)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                key.SetValue("ReviewType", reviewType);
                key.SetValue("OutputFolder", outputFolder);
                key.SetValue("ReviewFilename", reviewFilename);
            }
        }

        private static string ReadResult()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
            {
                return key.GetValue("ImageCaptureResult") as string;
            }
        }

        private void StartImageCapture(string cameraFile)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImageCapture.exe") + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["CAMERA_CAPTURE_FILE"] = cameraFile;
            _exe = Process.Start(info);
        }

        // The caller's steps: clear Finished, set Start, wait for Finished (here at most 30 s).
        private bool RequestAndWait()
        {
            _finished.Reset();
            _start.Set();
            return _finished.Wait(30000);
        }
    }
}
