/*
 * Produces a 100×100 JPEG thumbnail next to an image file and returns its path. Create passes a
 * fixed size to CreateThumbnail, which uses Fit for file names starting with "sig-" and Crop for
 * all others. It writes the result with FileMode.Create, replacing any earlier thumbnail. On the
 * way, the file is decoded at a reduced sample size chosen from its bounds, turned upright from
 * its EXIF orientation, and then drawn from a source rectangle into a destination rectangle on a
 * new ARGB canvas, with each intermediate bitmap recycled once the next exists.
 */
using System;
using System.Drawing;
using System.IO;
using Android.Graphics;
using Android.Media;
using Path = System.IO.Path;
using Bitmap = Android.Graphics.Bitmap;

namespace Brimeto.OBVANEX.DataExchange
{
    public class Thumbnail
    {
        /// <summary>
        /// Crop fills the whole target and trims the longer side of the source, while Fit keeps the
        /// whole source and shrinks the target along one side.
        /// </summary>
        public enum ScalingLogic
        {
            Crop,
            Fit
        }

        public static int Scale { get; set; }

        public static string Create(string imageFileName)
        {
            var thumbnailSize = new Size(100, 100);
            return CreateThumbnail(imageFileName, thumbnailSize);
        }

        /// <summary>
        /// "dir/photo.png" becomes "dir/photo_thumbnail.jpg"; the extension is always .jpg because
        /// the output is JPEG.
        /// </summary>
        private static string ThumbnailFileName(string imageFileName)
        {
            return Path.Combine(Path.GetDirectoryName(imageFileName), Path.GetFileNameWithoutExtension(imageFileName) + "_thumbnail.jpg");
        }

        /// <summary>
        /// Only a match at index 0 counts, so "sig-1.png" is a signature but "a-sig-1.png" is not.
        /// </summary>
        private static bool IsSignature(string imageFileName)
        {
            return Path.GetFileName(imageFileName).IndexOf("sig-") == 0;
        }

        private static string CreateThumbnail(string imageFileName, Size size)
        {
            var thumbnailBitmap = CreateScaledBitmap(imageFileName, size.Width, size.Height, IsSignature(imageFileName) ? ScalingLogic.Fit : ScalingLogic.Crop);
            var thumbnailFile = ThumbnailFileName(imageFileName);
            using (FileStream stream = new FileStream(thumbnailFile, FileMode.Create))
            {
                thumbnailBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            }
            thumbnailBitmap.Recycle();
            return thumbnailFile;
        }

        private static Bitmap CreateScaledBitmap(String pathname, int dstWidth, int dstHeight,
            ScalingLogic scalingLogic)
        {
            var unscaledBitmap = DecodeFile(pathname, dstWidth, dstHeight, scalingLogic);
            var scaledBitmap = CreateScaledBitmap(unscaledBitmap, dstWidth, dstHeight, scalingLogic);
            // The decoded bitmap can be released here because drawing on the canvas has already
            // copied its pixels into scaledBitmap.
            unscaledBitmap.Recycle();
            return scaledBitmap;
        }

        private static Bitmap RotateBitmap(String fileName, Bitmap bitmap)
        {
            int rotation = GetRotation(fileName);
            // With no rotation the same instance is returned, and DecodeFile relies on this so it
            // does not recycle the bitmap it hands back.
            if (rotation == 0)
                return bitmap;

            Matrix matrix = new Matrix();
            matrix.PostRotate(rotation);
            // The copy takes the rotated size, so a 400×300 image turned 90 degrees becomes
            // 300×400.
            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
        }

        private static int GetRotation(string fileName)
        {
            using (var exifInterface = new ExifInterface(fileName))
            {
                // Files without an orientation tag read as Normal, and mirrored or transposed
                // orientations fall to the default with no rotation.
                var orientation = (Orientation) exifInterface.GetAttributeInt(ExifInterface.TagOrientation,
                    (int) Orientation.Normal);
                switch (orientation)
                {
                    case Orientation.Rotate90:
                        return 90;
                    case Orientation.Rotate180:
                        return 180;
                    case Orientation.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
        }

        public static Bitmap DecodeFile(String pathName, int dstWidth, int dstHeight,
            ScalingLogic scalingLogic)
        {
            var opts = new BitmapFactory.Options();
            // With InJustDecodeBounds set, this decode fills only OutWidth and OutHeight and
            // allocates no pixels.
            opts.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(pathName, opts);
            
            // The flag must be cleared before the second pass, or that decode would also return no
            // pixels.
            opts.InJustDecodeBounds = false;
            opts.InPreferQualityOverSpeed = true;
            opts.InSampleSize = CalculateSampleSize(opts.OutWidth, opts.OutHeight, dstWidth, dstHeight, scalingLogic);
            var unscaledBitmap = BitmapFactory.DecodeFile(pathName, opts);
            var rotatedBitmap = RotateBitmap(pathName, unscaledBitmap);
            if (rotatedBitmap != unscaledBitmap)
                unscaledBitmap.Recycle();
            return rotatedBitmap;
        }

        /// <summary>
        /// For Crop, 4000×3000 into 100×100 has a source aspect of 1.33, above 1, so the shorter
        /// side decides: 3000/100 = 30. Fit uses the longer side instead, giving 4000/100 = 40.
        /// Integer division rounds down, which keeps the decoded image at least as large as the
        /// target along the side that decides.
        /// </summary>
        private static int CalculateSampleSize(int srcWidth, int srcHeight, int dstWidth, int dstHeight,
            ScalingLogic scalingLogic)
        {
            if (scalingLogic == ScalingLogic.Fit)
            {
                float srcAspect = (float) srcWidth/srcHeight;
                float dstAspect = (float) dstWidth/dstHeight;

                if (srcAspect > dstAspect)
                {
                    return srcWidth/dstWidth;
                }
                else
                {
                    return srcHeight/dstHeight;
                }
            }
            else
            {
                float srcAspect = (float) srcWidth/srcHeight;
                float dstAspect = (float) dstWidth/dstHeight;

                if (srcAspect > dstAspect)
                {
                    return srcHeight/dstHeight;
                }
                else
                {
                    return srcWidth/dstWidth;
                }
            }
        }

        public static Bitmap CreateScaledBitmap(Bitmap unscaledBitmap, int dstWidth, int dstHeight,
            ScalingLogic scalingLogic)
        {
            // srcRect picks which part of the source is drawn and dstRect says where it lands. The
            // output bitmap is sized to dstRect, so a Fit result can be smaller than the target on
            // one side.
            Rect srcRect = CalculateSrcRect(unscaledBitmap.Width, unscaledBitmap.Height, dstWidth, dstHeight, scalingLogic);
            Rect dstRect = CalculateDstRect(unscaledBitmap.Width, unscaledBitmap.Height, dstWidth, dstHeight, scalingLogic);
            var scaledBitmap = Bitmap.CreateBitmap(dstRect.Width(), dstRect.Height(), Bitmap.Config.Argb8888);
            using (var canvas = new Canvas(scaledBitmap))
            {
                // FilterBitmap smooths the pixels while the source rectangle is stretched or
                // shrunk into the destination.
                canvas.DrawBitmap(unscaledBitmap,srcRect,dstRect, new Paint(PaintFlags.FilterBitmap));
            }

            return scaledBitmap;
        }

        /// <summary>
        /// Crop centres a window with the target's aspect inside the source: 400×300 into 100×100
        /// gives width 300, x = 50, and the rectangle (50, 0, 350, 300). Fit uses the whole source.
        /// </summary>
        private static Rect CalculateSrcRect(int srcWidth, int srcHeight, int dstWidth, int dstHeight, ScalingLogic scalingLogic)
        {
            if (scalingLogic == ScalingLogic.Crop)
            {
                float srcAspect = (float)srcWidth / srcHeight;
                float dstAspect = (float)dstWidth / dstHeight;

                if (srcAspect > dstAspect)
                {
                    int width = (int)(srcHeight * dstAspect);
                    var x = (srcWidth - width) / 2;
                    return new Rect(x, 0, x + width, srcHeight);
                }
                else
                {
                    int height = (int)(srcWidth / dstAspect);
                    var y = (srcHeight - height) / 2;
                    return new Rect(0, y, srcWidth, y + height);
                }
            }
            else
            {
                return new Rect(0, 0, srcWidth, srcHeight);
            }
        }

        /// <summary>
        /// Fit scales the destination to the source aspect, so 400×300 into 100×100 gives (0, 0,
        /// 100, 75); Crop always fills the full target.
        /// </summary>
        private static Rect CalculateDstRect(int srcWidth, int srcHeight, int dstWidth, int dstHeight, ScalingLogic scalingLogic)
        {
            if (scalingLogic == ScalingLogic.Fit)
            {
                float srcAspect = (float)srcWidth / srcHeight;
                float dstAspect = (float)dstWidth / dstHeight;

                if (srcAspect > dstAspect)
                {
                    return new Rect(0, 0, dstWidth, (int)(dstWidth / srcAspect));
                }
                else
                {
                    return new Rect(0, 0, (int)(dstHeight * srcAspect), dstHeight);
                }
            }
            else
            {
                return new Rect(0, 0, dstWidth, dstHeight);
            }
        }
    }
}
