/*
 * Represents an element holding image items and passes user actions on as events: a click on the
 * element, an add-button click, a click on an item by index, and a finished download. Items is set
 * only in the constructor, where a null argument becomes an empty list, so it is never null
 * afterwards.
 */
using System;
using System.Collections.Generic;

namespace Brimeto.OBVANEX.Elements {
    public class ImageElement : Element {
        public List<ImageElementItem> Items {
            get {
                return items;
            }
            private set {
                items = value;
            }
        }
        public bool AllowMultipleImages {
            get {
                return multipleImagesAllowed;
            }
            private set {
                multipleImagesAllowed = value;
            }
        }
        /// <summary>
        /// True only for a non-null, non-empty list; RaiseClick checks it to decide whether the
        /// base click fires.
        /// </summary>
        public bool HasItems {
            get {
                return Items != null && Items.Count > 0;
            }
        }
        public event Action<ImageElementItem> ImageDownloaded;
        public event Action<ImageElement, int> ImageItemClick;
        private List<ImageElementItem> items;
        private bool multipleImagesAllowed;
        public ImageElement(string caption, List<ImageElementItem> items, bool allowMultipleImages) : base(caption) {
            AllowMultipleImages = allowMultipleImages;
            List<ImageElementItem> itemList = items;
            if (items == null) {
                itemList = new List<ImageElementItem>();
            }
            Items = itemList;
        }
        /// <summary>
        /// Clicking the element itself fires only while it holds no image, as on a barcode
        /// element; once images exist, adding goes through RaiseAddButtonClick.
        /// </summary>
        public override void RaiseClick() {
            if (!HasItems) {
                base.RaiseClick();
            }
        }
        /// <summary>
        /// Skips the HasItems check in the override, so the base click fires whether or not images
        /// exist.
        /// </summary>
        public void RaiseAddButtonClick() {
            base.RaiseClick();
        }
        /// <summary>
        /// Does nothing when no handler is subscribed; the index is passed on as given.
        /// </summary>
        public void RaiseImageItemClicked(int index) {
            if (ImageItemClick != null) {
                ImageItemClick(this, index);
            }
        }
        public void RaiseImageDownloaded(ImageElementItem item) {
            if (ImageDownloaded != null) {
                ImageDownloaded(item);
            }
        }
    }
}
