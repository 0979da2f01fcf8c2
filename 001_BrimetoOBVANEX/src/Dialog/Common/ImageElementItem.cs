namespace Brimeto.OBVANEX.Dialog.Common
{
    /// <summary>
    /// One picture of an image element: its file and an optional value the caller keeps with it.
    /// </summary>
    public class ImageElementItem
    {
        public object Value { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Set by callers to mark an item whose image is not yet local.
        /// </summary>
        public bool ImageNeedsDownloading { get; set; }

        public ImageElementItem(string fileName) : this(null, fileName)
        {
        }

        public ImageElementItem(object value, string fileName) : this(value, fileName, false)
        {
        }

        public ImageElementItem(object value, string fileName, bool imageNeedsDownloading)
        {
            Value = value;
            FileName = fileName;
            ImageNeedsDownloading = imageNeedsDownloading;
        }
    }
}
