/*
 * Dialog element for attaching photos. It shows a label and camera icon above a separator and a
 * grid of thumbnail buttons, four per row. Taking or reviewing a photo goes through
 * ImageCaptureWrapper, which blocks until the capture program finishes. The result is then added
 * to, replaced in or removed from the item list, and the grid is changed to match. The item list
 * and the grid's children are kept in the same order, so a list index is also a grid index. When
 * multiple images are allowed, a plus button is kept as the last grid cell once the first image
 * exists. After each change, UpdateLayout recomputes the grid rows and the content panel height
 * and reports the new height through ContentHeightChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using Resco.UIElements;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.Common;
using Brimeto.OBVANEX.WindowsMobile;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class ImageElement : Element
    {
        // Must be 4. The current icons only work with 4 images per row.
        private const int ImagesPerRow = 4;

        /// <summary>
        /// Shared by all instances and loaded only by the first constructor.
        /// </summary>
        private static Bitmap _cameraIcon;
        private List<ImageElementItem> _items;
        private bool _allowMultipleImages = false;
        private Bitmap _plusBitmap;
        private ResourceHelper _resourceHelper;
        private int _gridRowHeight;
        private int _extraLines;
        private int _valueTop;
        private UIPanel _contentSeparator;
        private UIUniformGrid _imageGrid;

        public ImageElement(string caption, List<ImageElementItem> items, bool allowMultipleImages)
            : base(caption)
        {
            this._items = items;
            this._allowMultipleImages = allowMultipleImages;

            _resourceHelper = new ResourceHelper(Assembly.GetExecutingAssembly(),
                ResourceNamespace.Namespace_96DPI, ResourceNamespace.Namespace_192DPI);

            if (_cameraIcon == null)
            {
                _cameraIcon = _resourceHelper.GetBitmapResource("ic_camera.png");
            }

            _plusBitmap = _resourceHelper.GetBitmapResource("ic_add_photo.png");

            Size thumbnailSize = ThumbnailCache.Instance.GetSize(ThumbnailType.ImageElement);
            // Dividing out the display scale puts the row height in unscaled units, which
            // UpdateLayout later scales back with AutoScale. For example, a 96-pixel thumbnail at
            // a scale of 2 gives 48 + 8 = 56.
            int rowHeight = thumbnailSize.Height / MGISSDK.Utilities.Display.ScaleY(1);
            _gridRowHeight = rowHeight + 8;
        }


        public List<ImageElementItem> Items
        {
            get
            {
                return _items;
            }
            // Replacing the list rebuilds the grid at once, so the content (and the grid made in
            // CreateElementContent) must already exist.
            set
            {
                this._items = value;
                PopulateGrid();
            }
        }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            AddLabelToPanel(contentPanel);
            AddIconToPanel(contentPanel, _cameraIcon);

            // Each full label width beyond the available width adds one LabelHeight (16-pixel) line, e.g. a
            // 500-wide label in a 240 panel (226 usable) gives 2 extra lines.
            _extraLines = GetLabelWidth(_labelControl.Text) / (contentPanel.Width - 2 * DialogLayout.ElementContentXMargin);
            _valueTop = (DialogLayout.ValueTopWithLabel + (DialogLayout.LabelHeight * _extraLines));

            _labelControl.Size = 
                new Size(_labelControl.Size.Width, (DialogLayout.LabelHeight + (DialogLayout.LabelHeight * _extraLines)));

            _contentSeparator = new UIPanel();
            _contentSeparator.BackColor = ColorScheme.ElementInternalDivider;
            _contentSeparator.AutoSize = false;
            _contentSeparator.Size = new Size(contentPanel.Width, DialogLayout.SeparatorLineThickness);
            // With a single label line, the separator and grid sit at fixed offsets 32 and 38.
            // Otherwise they sit 6 and 12 below _valueTop. UpdateLayout uses the same offsets to
            // compute the panel height.
            _contentSeparator.Location = _extraLines == 0 ? new Point(0, 32) : new Point(0, _valueTop + 6);

            _imageGrid = new UIUniformGrid();
            _imageGrid.BackColor = Color.White;
            _imageGrid.CellPadding = new Thickness(3);
            _imageGrid.Size = new Size(contentPanel.Width - 2 * DialogLayout.ElementContentXMargin, _gridRowHeight);
            _imageGrid.Location = _extraLines == 0 ? new Point(DialogLayout.ElementContentXMargin, 38) : new Point(DialogLayout.ElementContentXMargin, _valueTop + 12);
            _imageGrid.HorizontalAlignment = HAlignment.Left;
            _imageGrid.VerticalAlignment = VAlignment.Top;
            _imageGrid.Rows = 1;
            _imageGrid.Columns = ImagesPerRow;

            contentPanel.Children.Add(_contentSeparator);
            contentPanel.Children.Add(_imageGrid);

            PopulateGrid();
        }

        protected override void OnClick()
        {
            base.OnClick();
            // With no images, a tap on the element starts a capture straight away. Once images
            // exist, taps on a thumbnail or the plus button do the work.
            if (_items.Count == 0)
            {
                CaptureNewImage();
            }
        }

        private void CaptureNewImage()
        {
            string existingImageFileName = string.Empty;

            // notify of going away due to application launch
            DialogView.RaiseAppAboutToMinimize();
            DialogView.CapturingImage = true;

            string capturedImageFileName;
            bool removeExistingImage;

            ImageCaptureWrapper.DoImageCapture(
                existingImageFileName, out capturedImageFileName, out removeExistingImage);

            DialogView.CapturingImage = false;


            if (!string.IsNullOrEmpty(capturedImageFileName))
            {
                AddItem(new ImageElementItem(capturedImageFileName));
            }

            Active = true;
            DialogView.HideMicrosoftSip();

            if (DialogView != null)
            {
                DialogView.ScrollNextElementIntoView();
            }
        }

        private void ReviewExistingImage(ImageElementItem item)
        {
            string capturedImageFileName;
            bool removeExistingImage;
            string existingImageFileName = item.FileName;

            DialogView.CapturingImage = true;

            ImageCaptureWrapper.DoImageCapture(
                existingImageFileName, out capturedImageFileName, out removeExistingImage);

            DialogView.CapturingImage = false;


            // Removal takes precedence over a new capture. If the program returns neither, the
            // item stays unchanged.
            if (removeExistingImage)
            {
                RemoveItem(item);
            }
            else if (!string.IsNullOrEmpty(capturedImageFileName))
            {
                ReplaceItem(item, new ImageElementItem(capturedImageFileName));
            }
            Active = true;
            if (DialogView != null)
            {
                DialogView.ScrollNextElementIntoView();
            }
        }

        private void AddItem(ImageElementItem item)
        {
            _items.Add(item);
            AddItemToGrid(item);
            OnValueChanged();
            if (DialogView != null)
            {
                DialogView.ScrollActiveElementIntoView();
            }
        }

        private void ReplaceItem(ImageElementItem item, ImageElementItem newItem)
        {
            UIButton newReviewButton = CreateButtonForItem(newItem);
            int index = _items.IndexOf(item);
            _items.RemoveAt(index);
            _items.Insert(index, newItem);
            // The new button is inserted first and the old one is then removed at index + 1, which
            // keeps the plus button last.
            _imageGrid.Children.Insert(index, newReviewButton);
            _imageGrid.Children.RemoveAt(index + 1);
            OnValueChanged();
        }

        private void RemoveItem(ImageElementItem item)
        {
            int index = _items.IndexOf(item);
            _items.RemoveAt(index);
            // Clearing the grid when the last image goes also removes the plus button, so the
            // element returns to its empty, tap-to-capture state.
            if (_items.Count == 0)
            {
                _imageGrid.Children.Clear();
            }
            else
            {
                _imageGrid.Children.RemoveAt(index);
            }
            OnValueChanged();

            UpdateLayout();
            if (DialogView != null)
            {
                DialogView.ScrollActiveElementIntoView();
            }
        }

        private void PopulateGrid()
        {
            _imageGrid.Children.Clear();
            foreach (ImageElementItem item in _items)
            {
                // Passing false defers layout to a single UpdateLayout call after all items are
                // added.
                AddItemToGrid(item, false);
            }
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            UIPanel contentPanel = ContentPanel;
            int cellCount = _imageGrid.Children.Count;

            if (cellCount == 0)
            {
                // With no cells, the panel ends at the separator.
                contentPanel.Height = AutoScale(_extraLines == 0 ? (32) : (_valueTop + 6));
            }
            else
            {
                // This is a ceiling division by four: 5 cells give 2 rows, and 4 cells give 1 row.
                // The plus button counts as a cell.
                int rows = Math.Max(1, ((cellCount - 1) / ImagesPerRow) + 1);
                int gridHeight = _gridRowHeight * rows;
                _imageGrid.Rows = rows;
                _imageGrid.Height = AutoScale(gridHeight);
                _imageGrid.UpdateLayout();
                // The grid top at 38, plus gridHeight, plus 6 below gives 32 + gridHeight + 12;
                // the multi-line case offsets from _valueTop the same way.
                contentPanel.Height = AutoScale(_extraLines == 0 ? (32 + gridHeight + 12) : (_valueTop + gridHeight + 18));
            }
            ContentHeightChanged();
        }

        private void AddItemToGrid(ImageElementItem item)
        {
            AddItemToGrid(item, true);
        }

        private void AddItemToGrid(ImageElementItem item, bool updateLayout)
        {
            UIButton uiButton = CreateButtonForItem(item);
            if (_allowMultipleImages)
            {
                // The first image adds both its button and the plus button. Later images are
                // inserted just before the plus button. In single-image mode there is never a plus
                // button.
                if (_imageGrid.Children.Count == 0)
                {
                    _imageGrid.Children.Add(uiButton);
                    AddPlusToGrid();
                }
                else
                {
                    _imageGrid.Children.Insert(_imageGrid.Children.Count - 1, uiButton);
                }
            }
            else
            {
                _imageGrid.Children.Add(uiButton);
            }
            if (updateLayout)
            {
                UpdateLayout();
            }
        }


        private void AddPlusToGrid()
        {
            UIButton uiButton = new UIButton();
            uiButton.Image = this._plusBitmap;
            uiButton.BorderColor = Color.White;
            uiButton.BackColor = Color.White;
            uiButton.PressedContentOffset = 0;
            uiButton.Click += new UIMouseEventHandler(this.addButton_Click);
            _imageGrid.Children.Add(uiButton);
        }

        private UIButton CreateButtonForItem(ImageElementItem item)
        {
            Image thumbnail = ThumbnailCache.Instance.GetThumbnail(ThumbnailType.ImageElement, item.FileName);

            UIButton uiButton = new UIButton();
            uiButton.Image = thumbnail;
            uiButton.BorderColor = Color.White;
            uiButton.BackColor = Color.White;
            uiButton.PressedContentOffset = 0;
            // The item is stored on the button so the click handler knows which image to review.
            uiButton.Tag = item;

            uiButton.Click += new UIMouseEventHandler(this.imageButton_Click);

            return uiButton;
        }

        private void imageElementPanel_Click(object sender, UIMouseEventArgs e)
        {
            OnClick();
        }

        private void imageButton_Click(object sender, UIMouseEventArgs e)
        {
            // This calls the base OnClick rather than this class's override, so a thumbnail tap
            // never starts a new capture.
            base.OnClick();
            UIButton button = (UIButton)sender;
            ReviewExistingImage((ImageElementItem)button.Tag);
        }

        private void addButton_Click(object sender, UIMouseEventArgs e)
        {
            base.OnClick();
            CaptureNewImage();
        }

    }
}
