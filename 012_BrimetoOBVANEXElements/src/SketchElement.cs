/*
 * Holds a sketch image item the same way as the signature element: Value and Item share one field
 * and raise value-changed on every set.
 */
using System;

namespace Brimeto.OBVANEX.Elements
{
    public class SketchElement :Element
    {
		private ImageElementItem _item;

		public SketchElement(string caption, ImageElementItem item) : base(caption)
        {
			this.Item = item;
        }

		public override object Value
		{
			get => this.Item;
			set
			{
                // A non-null value of another type throws InvalidCastException.
                this.Item = (ImageElementItem)value;
			}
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
