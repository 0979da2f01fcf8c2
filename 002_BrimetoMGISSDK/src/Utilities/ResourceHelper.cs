namespace Brimeto.MGISSDK.Utilities
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	/// <summary>
	/// Provides access to embedded resources.
	/// </summary>
	public class ResourceHelper
	{
		#region Life-Cycle
		/// <summary>
		/// Construct a new ResourceHelper that expects resources to be
		/// embedded in the root namespace of the assembly.
		/// </summary>
		/// <param name="resourceAssembly">Assembly containing embedded resource.</param>
		public ResourceHelper(Assembly resourceAssembly)
		{
			_resourceAssembly = resourceAssembly;
		}

		/// <summary>
		/// Construct a new ResourceHelper, expecting a specific namespace where resources are embedded.
		/// </summary>
		/// <param name="resourceAssembly">Assembly containing embedded resource.</param>
		/// param name="resourceNamespace">The namespace where embedded resources are located.</param>
		public ResourceHelper(Assembly resourceAssembly, string resourceNamespace)
		{
			_resourceAssembly = resourceAssembly;
			// Hyphens become underscores to match the embedded resource names.
			_resourceNamespace = resourceNamespace.Replace('-', '_');
		}

		/// <summary>
		/// Construct a new ResourceHelper, expecting a specific namespace where resources are embedded. Two
		/// namespaces are required: one specified resources located in a directory for VGA resources and another
		/// specifying resources located in a directory for QVGA resources.
		/// </summary>
		/// <param name="resourceAssembly">Assembly containing embedded resource.</param>
		/// <param name="resourceNamespace_96DPI">Namespace where the QVGA resources are located.</param>
		/// <param name="resourceNamespace_192DPI">Namespace where the VGA resources are located.</param>
		public ResourceHelper(Assembly resourceAssembly, string resourceNamespace_96DPI, string resourceNamespace_192DPI)
			: this(resourceAssembly,(Display.DpiX == 192.0f) ? resourceNamespace_192DPI : resourceNamespace_96DPI)
		{
		}
		#endregion

		/// <summary>
		/// Gets a resource as a bitmap.This command will load a reosurce from a location based on the
		/// DPI of the output device. 
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <returns>A bitmap containing the resource.</returns>
		/// <remarks>If provided with a resource name like, "Icon.ico", this method will
		/// return a resource located in "assembly.namespace/96
		/// </remarks>
		public Bitmap GetBitmapResource(string resourceName)
		{
			Bitmap bitmap;

			// Load the bitmap from a stream
			using(Stream stream = GetResourceStream(resourceName))
			{
				// The stream is disposed right after the Bitmap is built from it.
				bitmap = new Bitmap(stream);
				if (!Platform.IsWindowsMobile)
					bitmap = new Bitmap(bitmap);
			}

			// Certain versions of Windows Mobile will not load resources that are
			// set to 32-bit color depth. If we are on Windows Mobile, then leave the
			// bitmap alone
			if (Platform.IsWindowsMobile)
			{
				return bitmap;
			}

		    // If we are on the desktop (this branch of code is used)
			// then load the resource from the assembly and convert the
			// image to 32-bit depth (due to issues noted above)
			else 
			{
				// The copy was made above, while the stream was open. The loaded bitmap is not disposed here.
				return bitmap;
			}
		}

		/// <summary>
		/// Gets a resource as a bitmap. This command will load a resource depending on the DPI of
		/// the output device. If the output device is running at 96 PDI, then resourceName_96DPI is loaded.
		/// If the output device is running at 192 DPI, then resourceName-192DPI is loaded.
		/// </summary>
		/// <param name="resourceName_96DPI">Name of the resource that will be loaded if the output device is running at 96 DPI.</param>
		/// <param name="resourceName_192DPI">Name of the resource that will be loaded if the output device is rinning at 192 DPI.</param>
		/// <returns>A Bitmap objection containing the loaded resource.</returns>
		[Obsolete("It's now recommended that you have separate folders for QVGA and VGA " +
			"resources. When constructing the ResourceHelper, pass resource namespaces that " +
			"correspond to the two folders. Then call GetBitmapResource with a single resourceName parameter.")]
		public Bitmap GetBitmapResource(string resourceName_96DPI, string resourceName_192DPI)
		{
			// Uses the same exact 192 DPI test as the three-argument constructor.
			string resourceName = (Display.DpiX == 192.0f) ? resourceName_192DPI : resourceName_96DPI;

			return GetBitmapResource(resourceName);
		}

		/// <summary>
		/// Gets a resource as an icon. The DPI of the output device is not taken into account, so this
		/// method should only be used to retrieve resources of a fixed size that are not DPI dependent.
		/// </summary>
		/// <param name="resourceName">Name of the 
		/// resource.</param>
		///<returns>An icon containing the resource.</returns>
		public Icon GetIconResource(string resourceName)
		{
			using(Stream stream = GetResourceStream(resourceName))
			{
				// The icon is built before the using block disposes the stream.
				return new Icon(stream);
			}
		}

		/// <summary>
		/// Gets a stream representing the specified resource from the assembly.
		/// </summary>
		/// <param name="resourceName">Name of the resource.</param>
		/// <returns>A stream containing the requested resource.</returns>
		public Stream GetResourceStream(string resourceName)
		{
			// An empty namespace means the name is used as given. Otherwise the result is
			// "Namespace.Name".
			if (!String.IsNullOrEmpty(_resourceNamespace))
				resourceName = _resourceNamespace + "." + resourceName;
			// GetManifestResourceStream returns null for an unknown name. The Bitmap and Icon
			// constructors would then fail.
			return _resourceAssembly.GetManifestResourceStream(resourceName);
		}

		/// <summary>
		/// Gets an alpha image from a set of resources.
		/// </summary>
		/// <param name="resourceName">Name of the bitmap resource containin the image.</param>
		public AlphaImage GetAlphaImageResource(string resourceName)
		{
			AlphaImage alphaImage;

			using(Stream stream = GetResourceStream(resourceName))
			{
				alphaImage = AlphaImage.CreateFromStream(stream);
			}

			return alphaImage;
		}

		/// <summary>
		/// Creates an ImageList from an alphaImage in an embedded resource.
		///
		/// <param name="imageSize">Size of the images contained in the image list.</param>
		/// <param name="imageStripResourceName">Name of the resource containing the images.</param>
		/// </summary>
		/// <returns>An ImageList containing the images</returns>
		public ImageList CreateImageList(Size imageSize, string imageStripResourceName)
		{
			using(Bitmap imageStrip = GetBitmapResource(imageStripResourceName))
			{
				// The strip is disposed after the split, because each image is copied into its own
				// new Bitmap.
				return CreateImageList(imageSize, imageStrip);
			}
		}

		/// <summary>
		/// Create an ImageList from an imageStrip depending on the DPI of the current device. All images must have the same size. 
		/// If the output device is running at 96 PDI, then resourceName_96DPI is used to create the image list.
		/// If the output device is running at 192 DPI, then resourceName-192DPI is used to create the image list.
		/// </summary>
		/// <param name="imageSize">Size of the images contained in the image list.</param>
		/// <param name="imageStripResourceName_MedDPI">
		/// Name of the resource containing the images which is used if the current device is running at 96 DPI.
		/// </param>
		/// <param name="imageStripResourceName_HighDPI">
		/// Name of the resources containing the images which is used if the current device is running at 192 DPI.
		/// </param>
		/// <returns>An ImageList containing the images</returns>
		[Obsolete(
			"It's now recommended that you have separate folders for QVGA and VGA " +
			"resources. When constructing the ResourceHelper, pass resource namespaces that " +
			"correspond to the two folders. Then call CreateImageList with " +
			"a single imageStripResourceName parameter.")]
		public ImageList CreateImageList(
			Size imageSize, 
			string imageStripResourceName_96DPI, 
			string imageStripResourceName_192DPI)
		{
			using(Bitmap imageStrip = GetBitmapResource(imageStripResourceName_96DPI, imageStripResourceName_192DPI))
			{
				return CreateImageList(imageSize, imageStrip);
			}
		}

		/// <summary>
		/// Creates an ImageList from a bitmap
		///
		/// <param name="imageSize">Size of the images contained in the image list.</param>
		/// <param name="bitmapStrip">Bitmap containing a set of images.</param>
		/// </summary>
		/// <returns>An ImageList containing the images</returns>
		public ImageList CreateImageList(Size imageSize, Bitmap stripBitmap)
		{
			ImageList imageList = new ImageList();

			imageList.ImageSize = imageSize;

			ImageList.ImageCollection imageCollection = imageList.Images;

			// Integer division drops any leftover width. A 100 pixel strip with 32 pixel images
			// yields 3 images.
			int numberOfImages = stripBitmap.Width / imageSize.Width;

			for(int i=0; i<numberOfImages; i++)
			{
				Bitmap image = new Bitmap(imageSize.Width, imageSize.Height);
				using(Graphics g = Graphics.FromImage(image))
				{
					Rectangle src = new Rectangle(i * imageSize.Width, 0, imageSize.Width, imageSize.Height);
					Rectangle dst = new Rectangle(0, 0, imageSize.Width, imageSize.Height);

					g.DrawImage(stripBitmap, dst, src, GraphicsUnit.Pixel);
				}

				// The collection receives the new bitmaps. This method does not dispose them.
				imageCollection.Add(image);
			}

			return imageList;
		}

		#region Private members

		private Assembly _resourceAssembly;
		private string _resourceNamespace = String.Empty;
		
		#endregion
	}
}
