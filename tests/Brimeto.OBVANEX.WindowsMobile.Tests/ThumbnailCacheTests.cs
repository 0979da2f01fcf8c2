/*
 * Tests the thumbnail cache singleton against a handler that writes 32x24 PNG files and counts how
 * many it creates. Each test works under its own temporary root, which Dispose deletes after that
 * test. The first test checks that a thumbnail is made on the first request and then found again.
 * It also checks the name, which is the source path with its separators replaced and the size
 * appended, and that a changed source gets a new thumbnail. The second test checks that Create
 * empties Temp and removes the thumbnail with the older access time only when the folder holds
 * more than five megabytes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Brimeto.OBVANEX.Dialog.Common;
using Xunit;

namespace Brimeto.OBVANEX.WindowsMobile.Tests
{
    public class ThumbnailCacheTests : IDisposable
    {
        /// <summary>
        /// Scales images down to 32x24 PNG files and counts how often it does so.
        /// </summary>
        private class PngThumbnails : IThumbnailHandler
        {
            /// <summary>
            /// Counts creations so the assertions can tell a cache hit from a new thumbnail.
            /// </summary>
            public int Created;

            public string FileExtension { get { return ".png"; } }

            public Size GetSize(ThumbnailType type) { return new Size(32, 24); }

            public Bitmap FromFile(string thumbnailFileName) { return new Bitmap(thumbnailFileName); }

            public Bitmap CreateThumbnail(ThumbnailType type, Bitmap source, string thumbnailFileName)
            {
                Created++;
                // Scales to 32x24 whatever the source's aspect ratio.
                var thumbnail = new Bitmap(source, GetSize(type));
                thumbnail.Save(thumbnailFileName, ImageFormat.Png);
                return thumbnail;
            }

            public Bitmap CreateThumbnail(ThumbnailType type, string sourceFileName, string thumbnailFileName)
            {
                // Loads the source and passes it to the bitmap overload, so thumbnails made from a
                // file are counted too.
                using (var source = new Bitmap(sourceFileName))
                    return CreateThumbnail(type, source, thumbnailFileName);
            }
        }

        private readonly string _root = Path.Combine(Path.GetTempPath(), "obvanex-thumbs-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void CreatesAThumbnailOnceAndFindsItAfterwards()
        {
            var handler = new PngThumbnails();
            // Thumbnails are written under the user folder's Thumbnails directory, as the name
            // check below shows.
            ThumbnailCache.Create(Path.Combine(_root, "base"), Path.Combine(_root, "user"), handler);
            string photo = Path.Combine(_root, "IMG01.jpg");
            using (var bitmap = new Bitmap(320, 240))
                bitmap.Save(photo, ImageFormat.Jpeg);

            Assert.False(ThumbnailCache.Instance.ThumbnailExists(ThumbnailType.ImageElement, photo));
            using (Bitmap thumbnail = ThumbnailCache.Instance.GetThumbnail(ThumbnailType.ImageElement, photo))
                Assert.Equal(new Size(32, 24), thumbnail.Size);
            Assert.True(ThumbnailCache.Instance.ThumbnailExists(ThumbnailType.ImageElement, photo));
            // The name is the source path without its extension, with every directory separator
            // changed to '_', followed by "-32x24.png". For example, "/tmp/x/IMG01" becomes
            // "_tmp_x_IMG01-32x24.png".
            Assert.Equal(Path.Combine(_root, "user", "Thumbnails", Path.Combine(_root, "IMG01").Replace(Path.DirectorySeparatorChar, '_') + "-32x24.png"),
                ThumbnailCache.Instance.GetThumbnailFileName(ThumbnailType.ImageElement, photo));
            Assert.Equal(1, handler.Created);

            // A same-named photo in another folder has its own thumbnail; a changed photo gets a new one.
            string other = Path.Combine(_root, "user", "IMG01.jpg");
            File.Copy(photo, other);
            Assert.False(ThumbnailCache.Instance.ThumbnailExists(ThumbnailType.ImageElement, other));
            // Moving the photo's write time forward makes its cached thumbnail stale, so the next
            // request creates it again and the count goes from 1 to 2.
            File.SetLastWriteTime(photo, DateTime.Now.AddMinutes(1));
            ThumbnailCache.Instance.GetThumbnail(ThumbnailType.ImageElement, photo).Dispose();
            Assert.Equal(2, handler.Created);
            // Two temp names asked for with the same prefix must differ.
            Assert.NotEqual(ThumbnailCache.Instance.GetTempFileName("photo"), ThumbnailCache.Instance.GetTempFileName("photo"));

            // No source file: nothing to make a thumbnail of.
            Assert.Null(ThumbnailCache.Instance.GetThumbnail(ThumbnailType.ImageElement, Path.Combine(_root, "missing.jpg")));
        }

        [Fact]
        public void CreatePurgesOldThumbnailsOverFiveMegabytesAndEmptiesTemp()
        {
            string thumbnails = Path.Combine(_root, "user", "Thumbnails");
            string temp = Path.Combine(_root, "base", "Temp");
            Directory.CreateDirectory(thumbnails);
            Directory.CreateDirectory(temp);
            string old = Path.Combine(thumbnails, "old.png"), fresh = Path.Combine(thumbnails, "fresh.png");
            // The old file is 3 MB and the fresh one 1 KB, about 3 MB in all. That is under 5 MB,
            // so the first Create keeps the old file despite its access time three days back.
            File.WriteAllBytes(old, new byte[3 * 1024 * 1024]);
            File.WriteAllBytes(fresh, new byte[1024]);
            File.SetLastAccessTime(old, DateTime.Now.AddDays(-3));
            File.WriteAllText(Path.Combine(temp, "left-over.jpg"), "x");

            // Under 5 MB nothing is purged, however old.
            ThumbnailCache.Create(Path.Combine(_root, "base"), Path.Combine(_root, "user"), new PngThumbnails());
            Assert.True(File.Exists(old));
            Assert.Empty(Directory.GetFiles(temp));

            // The fresh file grows to 3 MB, so the folder now holds about 6 MB. The old file's
            // access time is pushed back again so it stays the older one going into the second
            // Create.
            File.WriteAllBytes(fresh, new byte[3 * 1024 * 1024]);
            File.SetLastAccessTime(old, DateTime.Now.AddDays(-3));
            ThumbnailCache.Create(Path.Combine(_root, "base"), Path.Combine(_root, "user"), new PngThumbnails());
            // Over the limit, the file with the older access time is removed and the fresh one is
            // kept, bringing the folder back to 3 MB.
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(fresh));
        }
    }
}
