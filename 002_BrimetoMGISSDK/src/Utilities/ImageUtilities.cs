namespace Brimeto.MGISSDK.Utilities
{
	using System;
	using System.Drawing.Imaging;
	using System.Linq;
	using System.IO;
	using System.Drawing;
	using OpenNETCF.Drawing.Imaging;

	/// <summary>
	/// Utility class for image routines.
	/// </summary>
	public class ImageUtilities
	{
		/// <summary>
		/// Get the size of a JPEG image from it's file name.
		/// </summary>
		/// <param name="filename">The name of the file.</param>
		/// <returns>A Size object that stores the width and height of the image.</returns>
		public static Size GetJpegImageSize(string filename)
		{
			int width = 0;
			int height = 0;

			FileStream fs = null;
			BinaryReader br = null;

			try
			{
				fs = File.OpenRead(filename);
				br = new BinaryReader(fs);

				byte[] buffer = br.ReadBytes(4);

				// These bytes are the JPEG start-of-image marker followed by an APPn marker (JFIF,
				// Exif, ...). Any other start leaves the size at 0 x 0.
				if ((buffer.Count() == 4) && (buffer[0] == 0xFF) && (buffer[1] == 0xD8) && (buffer[2] == 0xFF) && ((buffer[3] & 0xF0) == 0xE0))
				{
					buffer = br.ReadBytes(2);

					if (buffer.Count() == 2)
					{
						// Read in the header block length and skip data
						ushort length = (ushort)((buffer[0] * 256) + buffer[1]);
						// The APPn length counts its own two length bytes, which have already
						// been read, so the position skips the rest of the segment.
						fs.Position += length - 2;

						while (fs.Position < fs.Length)
						{
							buffer = br.ReadBytes(2);

							// A byte that is not 0xFF where a marker should be stops the scan,
							// leaving the size at 0 x 0.
							if ((buffer.Count() != 2) || (buffer[0] != 0xFF))
							{
								break;
							}
							else if (buffer[1] == 0xC0)
							{
								// Found image frame: skip segment length and precision
								buffer = br.ReadBytes(7);

								if (buffer.Count() == 7)
								{
									// After the SOF0 marker, bytes 0 and 1 are the segment length
									// and byte 2 is the precision. Height and width follow as
									// big-endian 16-bit values.
									height = (buffer[3] * 256) + buffer[4];
									width = (buffer[5] * 256) + buffer[6];
								}

								break;
							}
							else
							{
								// Skip to next image tag
								buffer = br.ReadBytes(2);

								if (buffer.Count() != 2)
								{
									break;
								}

								length = (ushort)((buffer[0] * 256) + buffer[1]);
								// Segment lengths include the two length bytes, hence the minus 2.
								fs.Position += length - 2;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (br != null)
				{
					br.Close();
				}

				if (fs != null)
				{
					fs.Close();
				}
			}

			return new Size(width, height);
		}

		public enum ScalingLogic
		{
			Crop,
			Fit
		}

		/// <summary>
		/// Given an image file and a size, return a thumbnail image matching thos size.
		/// </summary>
		/// <param name="imageFileName">Full path to the image.</param>
		/// <param name="thumbnailSize">The needed size of the thumbnail.</param>
		/// <returns>An Image object that represents the thumbnail.</returns>
		public static Bitmap GetImageThumbnail(string imageFileName, Size thumbnailSize, ScalingLogic scalingLogic)
		{
			var imageFactory = new ImagingFactoryClass();

			IImage image;
			IBitmapImage thumbnail;
			using (var stream = new StreamOnFile(imageFileName))
			{
				imageFactory.CreateImageFromStream(stream, out image);

				ImageInfo imageInfo;
				image.GetImageInfo(out imageInfo);

				var imageWidth = (int)imageInfo.Width;
				var imageHeight = (int)imageInfo.Height;
				// Crop scales the shorter side to the target, so the thumbnail covers the target
				// size. Fit scales the longer side, so the thumbnail fits inside it.
				if ((scalingLogic == ScalingLogic.Crop && imageWidth < imageHeight) ||
					(scalingLogic == ScalingLogic.Fit && imageWidth > imageHeight))
				{
					// Integer math. A 400 x 300 image with Fit and a target width of 100 gives a
					// height of 300 * 100 / 400 = 75. A zero width or height divides by zero.
					imageHeight = imageHeight * thumbnailSize.Width / imageWidth;
					imageWidth = thumbnailSize.Width;
				}
				else
				{
					imageWidth = imageWidth * thumbnailSize.Height / imageHeight;
					imageHeight = thumbnailSize.Height;
				}

				// The bitmap is created at the computed size, not at thumbnailSize. Crop therefore
				// leaves one side larger than requested.
				imageFactory.CreateBitmapFromImage(image, (uint)imageWidth, (uint)imageHeight, GetImagePixelFormat(imageInfo.PixelFormat), InterpolationHint.InterpolationHintDefault, out thumbnail);
			}

			return ImageUtils.IBitmapImageToBitmap(thumbnail);
		}

		/// <summary>
		/// Get a valid pixel format given an image file's pixel format.
		/// </summary>
		/// <param name="imagePixelFormat">The format of the image file.</param>
		/// <returns>A valid pixel format.</returns>
		private static PixelFormat GetImagePixelFormat(PixelFormat imagePixelFormat)
		{
			// Only these four formats are passed through. Anything else, such as an alpha format,
			// becomes 24 bits per pixel.
			if ((imagePixelFormat == PixelFormat.Format16bppRgb555) ||
				(imagePixelFormat == PixelFormat.Format16bppRgb565) ||
				(imagePixelFormat == PixelFormat.Format24bppRgb) ||
				(imagePixelFormat == PixelFormat.Format32bppRgb))
			{
				return imagePixelFormat;
			}

			// Default to 24 bits per pixel.
			return PixelFormat.Format24bppRgb;
		}
	}
}
