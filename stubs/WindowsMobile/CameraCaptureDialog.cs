// Stand-in for the device camera dialog of the Windows Mobile SDK (Microsoft.WindowsMobile.Forms).
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Forms
{
    public enum CameraCaptureMode
    {
        Still,
    }

    public enum CameraCaptureStillQuality
    {
        High,
    }

    /// <summary>
    /// "Takes" a photo by copying an image file to a new temporary file, as a camera leaves a new
    /// file behind. The image is the file named by the CAMERA_CAPTURE_FILE environment variable
    /// (unattended runs; a missing file means the user cancelled), else one the user picks.
    /// </summary>
    public class CameraCaptureDialog
    {
        public CameraCaptureMode Mode { get; set; }

        public Form Owner { get; set; }

        public CameraCaptureStillQuality StillQuality { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        public DialogResult ShowDialog()
        {
            string source = Environment.GetEnvironmentVariable("CAMERA_CAPTURE_FILE");
            if (string.IsNullOrEmpty(source))
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = Title;
                    dialog.Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif|All files|*.*";
                    if (dialog.ShowDialog(Owner) != DialogResult.OK)
                    {
                        return DialogResult.Cancel;
                    }
                    source = dialog.FileName;
                }
            }
            if (!File.Exists(source))
            {
                return DialogResult.Cancel;
            }

            string photo = Path.Combine(Path.GetTempPath(), "camera-" + Guid.NewGuid().ToString("N") + Path.GetExtension(source));
            File.Copy(source, photo);
            FileName = photo;
            return DialogResult.OK;
        }
    }
}
