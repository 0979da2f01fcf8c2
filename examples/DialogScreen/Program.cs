using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Brimeto.Hardware;
using Brimeto.OBVANEX.Dialog.Common;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Brimeto.OBVANEX.Utilities;
using Brimeto.OBVANEX.WindowsMobile;

namespace DialogScreen
{
    /// <summary>
    /// Opens the main form with one two-page form screen and prints every element's value when
    /// Save is pressed. "--save-after <ms>" presses Save by itself after that time.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            int saveAfter = -1;
            if (args.Length == 2 && args[0] == "--save-after")
                saveAfter = int.Parse(args[1], CultureInfo.InvariantCulture);
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: DialogScreen.exe [--save-after <milliseconds>]");
                return 2;
            }

            string folder = Path.Combine(Path.GetTempPath(), "DialogScreen");
            ThumbnailCache.Create(folder, folder, new PngThumbnails());

            // The photo element takes its pictures through the capture program built beside this one.
            ImageCaptureWrapper.ImageCaptureExeFileName = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "ImageCapture.exe");
            ImageCaptureWrapper.ImageCaptureRegistryKey = @"HKEY_CURRENT_USER\Software\Brimeto\" + ProductInfo.FieldFolderName;
            ImageCaptureWrapper.ImageOutputFolder = Path.Combine(folder, "Photos");
            Directory.CreateDirectory(ImageCaptureWrapper.ImageOutputFolder);

            MvxMainForm form = new MvxMainForm();
            FormScreenView view = new FormScreenView();
            form.Load += delegate
            {
                view.ShowView();
                if (saveAfter >= 0)
                {
                    Timer timer = new Timer { Interval = Math.Max(1, saveAfter) };
                    timer.Tick += delegate
                    {
                        timer.Stop();
                        form.MainActionBar.ButtonClick(form.MainActionBar, new ButtonClickEventArgs("Save"));
                    };
                    timer.Start();
                }
            };
            Application.Run(form);
            ImageCaptureWrapper.ExitImageCapture();
            // The measurement entry asked for the range sensor, which runs a thread until disposed.
            SensorManager.Instance.Dispose();
            return 0;
        }

        /// <summary>
        /// Thumbnails of the photos, kept as PNG files.
        /// </summary>
        private class PngThumbnails : IThumbnailHandler
        {
            public string FileExtension { get { return ".png"; } }

            public Size GetSize(ThumbnailType type) { return new Size(48, 36); }

            public Bitmap FromFile(string thumbnailFileName) { return new Bitmap(thumbnailFileName); }

            public Bitmap CreateThumbnail(ThumbnailType type, Bitmap source, string thumbnailFileName)
            {
                Bitmap thumbnail = new Bitmap(source, GetSize(type));
                thumbnail.Save(thumbnailFileName, ImageFormat.Png);
                return thumbnail;
            }

            public Bitmap CreateThumbnail(ThumbnailType type, string sourceFileName, string thumbnailFileName)
            {
                using (Bitmap source = new Bitmap(sourceFileName))
                    return CreateThumbnail(type, source, thumbnailFileName);
            }
        }
    }
}
