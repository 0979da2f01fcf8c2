namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// Where the picture behind an image or signature attribute value is: its local file, its
    /// thumbnail's file, and its address on the server (empty for a picture taken on the device).
    /// </summary>
    public class ImageAttributeInfo
    {
        public string ImageFileName { get; set; }
        public string ThumbnailImageFileName { get; set; }
        public string ImageUrl { get; set; }
    }
}
