/*
 * Holds a signature image item. Value and Item share one field, and each set raises value-changed,
 * even when the item is unchanged.
 */
using System;

namespace Brimeto.OBVANEX.Elements
{
    public class SignatureElement : Element
    {
        private ImageElementItem _item;

        public SignatureElement(string caption, ImageElementItem item) : base(caption)
        {
            Item = item;
        }


        public override object Value
        {
            get => this.Item;
            // A non-null value of another type throws InvalidCastException, while null is stored.
            set { this.Item = (ImageElementItem)value; }
        }
        public ImageElementItem Item
        {
            get => _item;
            set
            {
                _item = value;
                this.RaiseValueChanged();
            }
        }

        public event Action ImageDownloaded;

        public void RaiseImageDownloaded()
        {
            ImageDownloaded?.Invoke();
        }
    }
}
