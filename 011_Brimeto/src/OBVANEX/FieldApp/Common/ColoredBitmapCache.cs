/*
 * Caches image data built by a subclass, keyed by resource name plus foreground and background
 * color, so each distinct combination is created once and reused until the cache is cleared.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public abstract class ColoredBitmapCache<TImageData> : ISymbologyCache
    {
        /// <summary>
        /// Nesting the two colors in a second pair makes key equality compare the name, the
        /// foreground and the background together.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, KeyValuePair<Color, Color>>, TImageData> _imageDict = 
            new Dictionary<KeyValuePair<string, KeyValuePair<Color, Color>>, TImageData>();

        protected abstract TImageData CreateImageData(string resourceName, Color fgColor, Color bgColor);

        /// <summary>
        /// With no foreground color this returns the default value and skips the cache; otherwise
        /// it builds the entry on the first request and returns the stored instance after that.
        /// </summary>
        public TImageData GetImageData(string resourcename, Color? fgColor, Color? bgColor)
        {
            if(!fgColor.HasValue)
            {
                return default(TImageData);
            }

            KeyValuePair<string, KeyValuePair<Color, Color>> key = new KeyValuePair<string, KeyValuePair<Color, Color>>(resourcename, new KeyValuePair<Color, Color>(fgColor.Value, bgColor.Value));
            if(!_imageDict.ContainsKey(key))
            {
                _imageDict[key] = CreateImageData(resourcename, fgColor.Value, bgColor.Value);
            }

            return _imageDict[key];
        }

        public void ClearImageData()
        {
            _imageDict.Clear();
        }
    }
}
