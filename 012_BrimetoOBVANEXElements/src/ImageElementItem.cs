/*
 * Holds one image's value, its file name and a flag saying whether it still has to be downloaded.
 * The shorter constructors chain to the full one, with the value defaulting to null and the flag
 * to false.
 */
namespace Brimeto.OBVANEX.Elements {
    public partial class ImageElementItem {
        public object Value {
            get {
                return itemValue;
            }
            set {
                itemValue = value;
            }
        }
        public string FileName {
            get {
                return itemFileName;
            }
            set {
                itemFileName = value;
            }
        }
        public bool ImageNeedsDownloading {
            get {
                return needsDownloading;
            }
            set {
                needsDownloading = value;
            }
        }
        private object itemValue;
        private string itemFileName;
        private bool needsDownloading;
        /// <summary>
        /// Example: new ImageElementItem("a.jpg") gives Value null, FileName "a.jpg" and
        /// ImageNeedsDownloading false.
        /// </summary>
        public ImageElementItem(string fileName) : this(null, fileName) {
        }
        public ImageElementItem(object value, string fileName) : this(value, fileName, false) {
        }
        public ImageElementItem(object value, string fileName, bool imageNeedsDownloading) {
            itemValue = value;
            itemFileName = fileName;
            needsDownloading = imageNeedsDownloading;
        }
    }
}
