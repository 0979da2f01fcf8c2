// Stand-in for Mono.Android's Android.Media.ExifInterface over System.Drawing: reads an image's EXIF tags.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Android.Media
{
    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8
    }

    public class ExifInterface : IDisposable
    {
        public const string TagOrientation = "Orientation";

        private static readonly Dictionary<string, int> tagIds = new Dictionary<string, int> { { TagOrientation, 0x0112 } };

        private readonly Dictionary<int, int> _values = new Dictionary<int, int>();

        /// <summary>
        /// Reads the file's integer tags; a file without EXIF data has none.
        /// </summary>
        public ExifInterface(string filename)
        {
            // Mono's System.Drawing reads the tags only from a file, not from a stream.
            using (var image = Image.FromFile(filename))
            {
                foreach (var item in image.PropertyItems)
                {
                    // EXIF SHORT (3) and LONG (4) values.
                    if (item.Type == 3 && item.Len >= 2)
                    {
                        _values[item.Id] = BitConverter.ToUInt16(item.Value, 0);
                    }
                    else if (item.Type == 4 && item.Len >= 4)
                    {
                        _values[item.Id] = BitConverter.ToInt32(item.Value, 0);
                    }
                }
            }
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            int id, value;
            return tagIds.TryGetValue(tag, out id) && _values.TryGetValue(id, out value) ? value : defaultValue;
        }

        public void Dispose()
        {
        }
    }
}
