using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Brimeto.OBVANEX.DataExchange
{
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(long bytesReceived, long totalBytesToReceive)
        {
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }

        public long BytesReceived { get; private set; }

        public long TotalBytesToReceive { get; private set; }
    }

    /// <summary>
    /// Downloads files from the server with the session cookie of the signed-in user. A download
    /// runs on the caller's thread: progress is reported while it runs and DownloadFileCompleted is
    /// raised before the call returns.
    /// </summary>
    public class WebClient
    {
        private const int BufferSize = 64 * 1024;

        private static readonly CookieContainer _cookies = new CookieContainer();

        private volatile bool _cancel;

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// The cookies of the data exchange session, shared by every request of the app.
        /// </summary>
        public static CookieContainer Cookies
        {
            get { return _cookies; }
        }

        /// <summary>
        /// Proxy to use; null uses the system's.
        /// </summary>
        public static IWebProxy Proxy { get; set; }

        public static void SetAuthenticationCookie(HttpWebRequest request)
        {
            request.CookieContainer = _cookies;
        }

        public static void SetProxy(HttpWebRequest request)
        {
            if (Proxy != null)
                request.Proxy = Proxy;
        }

        public void DownloadFile(Uri uri, string fileName)
        {
            Download(uri, fileName, 0);
        }

        /// <summary>
        /// Asks for the rest of a partly downloaded file (a Range request from its current length)
        /// and appends it; a server that ignores the range sends the whole file, which replaces it.
        /// </summary>
        public void ResumeFile(Uri uri, string fileName, long existingLength)
        {
            Download(uri, fileName, existingLength);
        }

        /// <summary>
        /// Stops a download that is running; it completes as cancelled.
        /// </summary>
        public void CancelSync()
        {
            _cancel = true;
        }

        private void Download(Uri uri, string fileName, long offset)
        {
            _cancel = false;
            Exception error = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                SetAuthenticationCookie(request);
                SetProxy(request);
                if (offset > 0)
                    request.AddRange(offset);

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    bool append = offset > 0 && response.StatusCode == HttpStatusCode.PartialContent;
                    long received = append ? offset : 0;
                    long total = response.ContentLength < 0 ? -1 : received + response.ContentLength;
                    using (Stream input = response.GetResponseStream())
                    using (var output = new FileStream(fileName, append ? FileMode.Append : FileMode.Create))
                    {
                        var buffer = new byte[BufferSize];
                        int count;
                        while (!_cancel && (count = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, count);
                            received += count;
                            var progress = DownloadProgressChanged;
                            if (progress != null)
                                progress(this, new DownloadProgressChangedEventArgs(received, total));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }

            var completed = DownloadFileCompleted;
            if (completed != null)
                completed(this, new AsyncCompletedEventArgs(error, _cancel, null));
        }
    }
}
