/*
 * Runs an external image capture program and waits for it to finish. Parameters are written to a
 * registry key, and the result is read back from the same key. Three named events tell the program
 * to start, report when it is finished, and ask it to exit. The static fields keep the events and
 * the launched process between calls, so one process serves several captures. After
 * ExitImageCapture sets the exit event, the next call waits for that process to end and starts a
 * new one. While waiting, DoImageCapture pumps messages with keyboard and mouse input filtered
 * out, so the calling UI keeps painting but cannot be used.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using Brimeto.MGISSDK.Utilities;
using Microsoft.WindowsCE.Forms;
using Application2 = OpenNETCF.Windows.Forms.Application2;
using IMessageFilter = OpenNETCF.Windows.Forms.IMessageFilter;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// Wrapper for the Image Capture EXE
    /// </summary>
    public class ImageCaptureWrapper
    {
        private static NamedEvent _startEvent;
        private static NamedEvent _finishedEvent;
        private static NamedEvent _exitEvent;
        private static Process _process;

        public static string ImageCaptureExeFileName { get; set; }

        public static string ImageCaptureRegistryKey { get; set; }

        public static string ImageOutputFolder { get; set; }

        public static bool UseDeviceReview { get; set; }

        public static void DoImageCapture(
            string existingImageFileName, out string capturedImageFileName, out bool removeExistingImage)
        {
            // set "out" params to defaults
            capturedImageFileName = string.Empty;
            // The caller gets these defaults whenever anything below throws, since the exception
            // is only logged.
            removeExistingImage = false;

            // attempt launch of Image Capture process
            try
            {
                string reviewType = UseDeviceReview ? "useDeviceReview" : "useReview";
                string outputFolder = String.IsNullOrEmpty(ImageOutputFolder) ? "" : ImageOutputFolder;
                string reviewFilename = String.IsNullOrEmpty(existingImageFileName) ? "" : existingImageFileName;

                // The values are written and the key is closed before the program is signalled, so
                // the program reads this request's settings.
                using (RegistryKey key = OpenImageCaptureKey())
                {
                    key.SetValue("ReviewType", reviewType);
                    key.SetValue("OutputFolder", outputFolder);
                    key.SetValue("ReviewFilename", reviewFilename);
                }

                // create events used to communicate with process
                bool createdNew = false;
                // The events are created once and reused by every later call. createdNew ends up
                // reflecting only the last of the three creations.
                if (_startEvent == null)
                {
                    _startEvent = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Start", out createdNew);
                    _finishedEvent = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Finished" , out createdNew);
                    _exitEvent = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Exit", out createdNew);
                }

                // launch app (again if it was told to exit or has exited)
                bool exitRequested = _exitEvent.Wait(0);
                if (exitRequested && _process != null)
                {
                    _process.WaitForExit();
                }
                // A new process is launched on first use, after an exit request, or when the
                // previous process has ended. The exit event is reset first so the new process
                // does not see the old request.
                if (createdNew || exitRequested || (_process != null && _process.HasExited))
                {
                    _exitEvent.Reset();
                    ProcessStartInfo psInfo = new ProcessStartInfo();
                    psInfo.FileName = ImageCaptureExeFileName;
                    psInfo.UseShellExecute = true;
                    _process = Process.Start(psInfo);
                }

                // signal the app to start, then wait until done
                _finishedEvent.Reset();
                _startEvent.Set();
                IMessageFilter filter = new MessageFilter();
                Application2.AddMessageFilter(filter);
                // Polls every 100 ms and pumps messages between polls until the program reports
                // completion.
                while (!_finishedEvent.Wait(100))
                {
                    Application2.DoEvents();
                }
                Application2.RemoveMessageFilter(filter);

                // look at registry setting to determine if succeeded with a file
                string imageCaptureResult;
                using (RegistryKey key = OpenImageCaptureKey())
                    imageCaptureResult = key.GetValue("ImageCaptureResult", null) as string;
                // "Remove" tells the caller to drop the existing image. "Captured=" followed by a
                // path, e.g. "Captured=a.jpg", yields "a.jpg". Any other result leaves the
                // defaults.
                if (imageCaptureResult == "Remove")
                {
                    removeExistingImage = true;
                }
                else if (imageCaptureResult.IndexOf("Captured=") == 0)
                {
                    capturedImageFileName = imageCaptureResult.Substring("Captured=".Length);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error("Failed to start Image capture utility", ex);
            }
        }

        /// <summary>
        /// Opens ImageCaptureRegistryKey ("HKEY_CURRENT_USER\Software\..."). The key is opened and
        /// closed around each use: Mono writes values set through the static Registry calls to disk
        /// only later, and does not reread them, so the capture program would not see them in time.
        /// </summary>
        private static RegistryKey OpenImageCaptureKey()
        {
            // The key is split at the first backslash only. For example,
            // "HKEY_CURRENT_USER\Software\X" gives the hive text "CURRENT_USER", which becomes
            // "CURRENTUSER" and is parsed case-insensitively to RegistryHive.CurrentUser. The rest
            // of the string is the subkey, which CreateSubKey opens or creates. The caller
            // disposes the returned key.
            string[] parts = ImageCaptureRegistryKey.Split(new[] { '\\' }, 2);
            RegistryHive hive = (RegistryHive)Enum.Parse(typeof(RegistryHive), parts[0].Substring("HKEY_".Length).Replace("_", ""), true);
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default).CreateSubKey(parts[1]);
        }

        public static void ExitImageCapture()
        {
            if (_exitEvent == null)
            {
                return;
            }

            // This only signals the event. The running program is not waited for here; the next
            // DoImageCapture call does that.
            _exitEvent.Set();
        }

        private class MessageFilter : IMessageFilter
        {
            const int WM_KEYFIRST = 0x100;
            const int WM_KEYLAST  = 0x108;
            const int WM_MOUSEFIRST = 0x0200;
            const int WM_MOUSELAST = 0x0209;

            public bool PreFilterMessage(ref Message m)
            {
                // Returning true drops the message, so keyboard and mouse messages in these Win32
                // ranges never reach the form during the wait.
                if (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST)
                {
                   return true;
                }

                if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST)
                {
                     return true;
                 }

                // otherwise
                return false;
            }
        }
    }
}
