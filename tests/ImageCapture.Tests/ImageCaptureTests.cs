using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Brimeto.OBVANEX.Resources;
using Microsoft.Win32;
using Resco.UIElements;
using Resco.UIElements.Controls;
using Xunit;

namespace ImageCapture.Tests
{
    /// <summary>
    /// The field app's side of ImageCapture.exe is 001's ImageCaptureWrapper, or the test itself:
    /// registry values under HKCU\Software\Brimeto\TerraFlex, then the Start event, then a wait on
    /// Finished.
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
        private Thread _ui;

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
            // Ends the exe, or the form of this process, should a test have failed before.
            _exit.Set();
            if (_ui != null)
            {
                _ui.Join(15000);
            }
            if (_exe != null && !_exe.WaitForExit(15000))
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
            Environment.SetEnvironmentVariable("CAMERA_CAPTURE_FILE", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void CaptureThroughTheWrapperMovesThePhotoToTheNextFreeNumberAndReportsItsPath()
        {
            string photo = WriteImage(Path.Combine(_folder, "camera.jpg"));
            File.WriteAllText(Path.Combine(_outputFolder, "IMG00001.jpg"), "taken");
            StartImageCapture(photo);

            // The field app's side: 001's wrapper writes the parameters, sets Start and waits for
            // Finished (it has no time limit of its own, so it runs on a thread here).
            ImageCaptureWrapper.ImageCaptureRegistryKey = @"HKEY_CURRENT_USER\" + RegistryPath;
            ImageCaptureWrapper.ImageOutputFolder = _outputFolder;
            ImageCaptureWrapper.UseDeviceReview = true;
            string captured = null;
            bool remove = true;
            Thread caller = new Thread(() => ImageCaptureWrapper.DoImageCapture(null, out captured, out remove));
            caller.IsBackground = true;
            caller.Start();
            Assert.True(caller.Join(30000));

            string expected = Path.Combine(_outputFolder, "IMG00002.jpg");
            Assert.Equal(expected, captured);
            Assert.False(remove);
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(expected));

            ImageCaptureWrapper.ExitImageCapture();
            Assert.True(_exe.WaitForExit(15000));
        }

        [Fact]
        public void AReviewThatFailsStillFinishes()
        {
            string broken = Path.Combine(_outputFolder, "IMG00003.jpg");
            File.WriteAllText(broken, "not a photo");
            SetParameters("useReview", _outputFolder, broken);
            StartImageCapture(broken);

            _finished.Reset();
            _start.Set();

            Assert.True(_finished.Wait(30000));
            Assert.Equal("", ReadResult());
        }

        // The form of the exe in this process, made and run on a thread of its own, so that the
        // test can tap its Remove button.
        [Fact]
        public void ReviewEndsInRemoveWhenRemoveIsTapped()
        {
            string existing = WriteImage(Path.Combine(_outputFolder, "IMG00007.jpg"));
            SetParameters("useReview", _outputFolder, existing);
            Brimeto.OBVANEX.ImageCaptureForm form = ShowFormInThisProcess();

            _finished.Reset();
            _start.Set();
            // The Start request has been served once Remove carries its text and is enabled.
            UIElementPanelControl panel = null;
            UIElement remove = null;
            Stopwatch waited = Stopwatch.StartNew();
            while (remove == null && waited.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(50);
                OnFormThread(form, () =>
                {
                    panel = FindPanel(form);
                    foreach (UIElement child in panel.Children)
                    {
                        if (child.Name == "removeButton" && child.Enabled && ((UIButton)child).Text == TerraFlexStrings.Remove)
                        {
                            remove = child;
                        }
                    }
                });
            }
            Assert.NotNull(remove);

            Point centre = new Point(remove.ActualLocation.X + remove.Size.Width / 2, remove.ActualLocation.Y + remove.Size.Height / 2);
            OnFormThread(form, () => Tap(panel, centre));

            Assert.True(_finished.Wait(30000));
            Assert.Equal("Remove", ReadResult());
            Assert.True(File.Exists(existing));

            _exit.Set();
            Assert.True(_ui.Join(15000));
        }

        // The camera of the form in this process gives a file of a type the form does not take.
        [Fact]
        public void ACaptureOfAnUnsupportedFileStillFinishes()
        {
            string camera = Path.Combine(_folder, "camera.txt");
            File.WriteAllText(camera, "not a photo");
            Environment.SetEnvironmentVariable("CAMERA_CAPTURE_FILE", camera);
            SetParameters("useDeviceReview", _outputFolder, "");
            Brimeto.OBVANEX.ImageCaptureForm form = ShowFormInThisProcess();

            _finished.Reset();
            _start.Set();
            // The form tells of the file type in a message box, which is closed as the user would.
            Form box = null;
            Stopwatch waited = Stopwatch.StartNew();
            while (box == null && waited.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(50);
                OnFormThread(form, () => box = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open != form));
            }
            Assert.NotNull(box);
            OnFormThread(form, box.Close);

            Assert.True(_finished.Wait(10000));
            Assert.Equal("", ReadResult());
            Assert.Empty(Directory.GetFiles(_outputFolder));
        }

        private Brimeto.OBVANEX.ImageCaptureForm ShowFormInThisProcess()
        {
            Brimeto.OBVANEX.ImageCaptureForm form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            _ui = new Thread(() =>
            {
                form = new Brimeto.OBVANEX.ImageCaptureForm();
                form.Shown += (sender, e) => shown.Set();
                Application.Run(form);
            });
            _ui.IsBackground = true;
            _ui.Start();
            Assert.True(shown.WaitOne(30000));
            return form;
        }

        private static void OnFormThread(Control form, Action action)
        {
            Assert.True(form.BeginInvoke(action).AsyncWaitHandle.WaitOne(10000));
        }

        private static UIElementPanelControl FindPanel(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is UIElementPanelControl)
                {
                    return (UIElementPanelControl)control;
                }
            }
            return null;
        }

        // A press and release at a point of the control, as the mouse gives them.
        private static void Tap(Control control, Point point)
        {
            MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
            {
                typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
            }
        }

        private static string WriteImage(string path)
        {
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
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Path.GetDirectoryName(typeof(ImageCaptureTests).Assembly.Location), "ImageCapture.exe") + "\"");
            info.UseShellExecute = false;
            info.EnvironmentVariables["CAMERA_CAPTURE_FILE"] = cameraFile;
            _exe = Process.Start(info);
        }
    }
}
