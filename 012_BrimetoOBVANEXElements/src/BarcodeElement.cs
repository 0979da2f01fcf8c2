using System;
using System.Collections.Generic;

namespace Brimeto.OBVANEX.Elements
{
    /// <summary>
    /// Form element holding scanned barcode strings; Items is never null after construction, so
    /// callers can index it without a null check.
    /// </summary>
    public class BarcodeElement : Element
    {
        #region Public Properties

        // Indexable items in the control
        public List<string> Items { get; private set; }

        /// <summary>
        /// Does this control allow multiple barcodes to be recorded at one time?
        /// </summary>
        public bool AllowMultipleBarcodes { get; private set; }

        /// <summary>
        /// Are there any barcodes recorded
        /// </summary>
        public bool HasItems => Items != null && Items.Count > 0;

        #endregion Public Properties

        #region Public Events

        /// <summary>
        /// Declared here but never raised by this class.
        /// </summary>
        public event Action<string> BarcodeDownloaded;

        public event Action<BarcodeElement, int> BarcodeItemClicked;

        #endregion Public Events

        #region Public Constructors

        /// <summary>
        /// Initialize new instance of <see cref="BarcodeElement"/> class.
        /// </summary>
        /// <param name="caption">The caption of the barcode element.</param>
        /// <param name="items">The list of items already scanned</param>
        /// <param name="multipleBarcodes">Can multiple barcodes be scanned</param>
        public BarcodeElement(string caption, List<string> items, bool multipleBarcodes)
            : base(caption)
        {
            AllowMultipleBarcodes = multipleBarcodes;
            // A null list is replaced by an empty one so HasItems and indexing stay valid; a
            // non-null list is kept as given, not copied.
            var itemList = items;
            if (items == null)
            {
                itemList = new List<string>();
            }
            Items = itemList;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Called when the default button is clicked
        /// </summary>
        public override void RaiseClick()
        {
            // Once barcodes exist the default click does nothing, so a tap on the element body
            // cannot start a new scan; adding goes through RaiseAddButtonClick.
            if (!HasItems)
            {
                base.RaiseClick();
            }
        }

        /// <summary>
        /// Called when the (+) contained in this element is clicked indicating a desire
        /// for the user to add a new barcode.
        /// </summary>
        public void RaiseAddButtonClick()
        {
            // Always raises the base click, even when items already exist, which is how further
            // barcodes get added.
            base.RaiseClick();
        }

        /// <summary>
        /// Called when a barcode item has been clicked on.
        /// </summary>
        public void RaiseBarcodeItemClicked(int index)
        {
            // The handler is read twice, so an unsubscribe between the check and the call could
            // leave it null.
            if (BarcodeItemClicked != null)
            {
                BarcodeItemClicked(this, index);
            }
        }

        /// <summary>
        /// MaximumLength of the barcode input
        /// </summary>
        public int MaxLength { get; set; }

        #endregion Public Methods
    }
}
