/*
 * Writes a 400 by 300 JPEG to a unique temporary file for each test and removes it in Dispose. One
 * test reads the size from the file's header, again after changing the first segment marker, and
 * checks thumbnail sizes for both scaling modes. The other overwrites the file with text and
 * expects Size.Empty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class ImageUtilitiesTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), "mgissdk-photo-" + Guid.NewGuid().ToString("N") + ".jpg");

        public ImageUtilitiesTests()
        {
            using (var photo = new Bitmap(400, 300))
                photo.Save(_file, ImageFormat.Jpeg);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void JpegSizeIsReadFromTheHeaderAndThumbnailsKeepTheAspect()
        {
            Assert.Equal(new Size(400, 300), ImageUtilities.GetJpegImageSize(_file));
            // A camera JPEG starts with an APP1 (Exif) segment instead of APP0 (JFIF).
            byte[] bytes = File.ReadAllBytes(_file);
            bytes[3] = 0xE1;
            File.WriteAllBytes(_file, bytes);
            Assert.Equal(new Size(400, 300), ImageUtilities.GetJpegImageSize(_file));

            // Fit scales the longer side to the target, Crop the shorter one.
            using (Bitmap fit = ImageUtilities.GetImageThumbnail(_file, new Size(100, 100), ImageUtilities.ScalingLogic.Fit))
                Assert.Equal(new Size(100, 75), fit.Size);
            // Crop scales by the larger ratio, 100/300, so 400 becomes 133 and 300 becomes 100;
            // Fit used the smaller, 100/400, giving 100 by 75.
            using (Bitmap crop = ImageUtilities.GetImageThumbnail(_file, new Size(100, 100), ImageUtilities.ScalingLogic.Crop))
                Assert.Equal(new Size(133, 100), crop.Size);
        }

        [Fact]
        public void NonJpegFileHasNoJpegSize()
        {
            File.WriteAllText(_file, "not an image");

            Assert.Equal(Size.Empty, ImageUtilities.GetJpegImageSize(_file));
        }
    }
}
