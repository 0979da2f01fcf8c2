/*
 * Handler signature that passes the FileDownloadInfo of a completed image download.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
  public delegate void ImageDownloadCompletedEventHandler(FileDownloadInfo info);
}
