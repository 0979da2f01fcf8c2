/*
 * Builds a horizontally scrolling strip of tappable captions inside a grid panel and tracks which
 * one is highlighted. AddHeaders disposes the previous elements and, for each caption, stacks
 * three elements in one grid column: a gray button, a hidden highlighted copy and a hidden bottom
 * bar. The three lists stay index-aligned, so one index picks all three. SelectHeader, ClickHeader
 * and a tap all go through ToggleHeader, which swaps visibility for the entry at _currentIndex. A
 * tap also raises PageHeaderClicked with the caption's index.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resco.UIElements;
using Brimeto.MGISSDK.Utilities;
using Control = System.Windows.Forms.Control;

#endregion

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public partial class PageHeader : UserControl
    {
        #region Public

        public PageHeader()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gray, tappable buttons. The position in this list equals the button's Tag and its grid
        /// column. Whatever the setter assigns is disposed by the next AddHeaders.
        /// </summary>
        private List<UIElement> _headerCtrls = new List<UIElement>();

        public List<UIElement> HeaderCtrlList
        {
            get { return _headerCtrls; }
            set { _headerCtrls = value; }
        }

        /// <summary>
        /// Highlighted copies, hidden until selected, at the same indices as _headerCtrls.
        /// </summary>
        private List<UIElement> _headerCtrlsSelected = new List<UIElement>();

        /// <summary>
        /// Two-pixel bars at the bottom of each cell, shown only under the selected caption.
        /// </summary>
        private List<UIElement> _headerCtrlBarsSelected = new List<UIElement>();

        /// <summary>
        /// -1 means nothing is selected. ToggleHeader ignores any value outside the list range.
        /// </summary>
        private int _currentIndex = -1;

        public int CurrentPageIndex { get; set; }


        public event PageHeaderClickedEventHandler PageHeaderClicked;

        public void AddHeaders(List<string> headerCaptions)
        {
            int margin = (Display.ScaleX(12));
            // The grid panel is sized to the control first, so the buttons below take their height
            // from it.
            uiGPPage.Size = new Size(Size.Width, Size.Height);
            foreach (UIElement headerCtrl in _headerCtrls)
            {
                headerCtrl.Dispose();
            }
            _headerCtrls.Clear();
            foreach (UIElement headerCtrlSelected in _headerCtrlsSelected)
            {
                headerCtrlSelected.Dispose();
            }
            _headerCtrlsSelected.Clear();
            foreach (UIElement headerCtrlBar in _headerCtrlBarsSelected)
            {
                headerCtrlBar.Dispose();
            }
            _headerCtrlBarsSelected.Clear();
            foreach (UIElement child in uiGPPage.Children)
            {
                child.Dispose();
            }
            uiGPPage.Children.Clear();
            // Columns are cleared so that each caption adds exactly one pixel-width column below.
            uiGPPage.Columns.Clear();

            int index = 0;
            double colWidth = 0;
            foreach (string headerCaption in headerCaptions)
            {
                // Pads the trimmed caption with one space on each side, so "Data" becomes " Data
                // ".
                string caption = " " + headerCaption.Trim() + " ";
                UIButton ctrl = null;
                ctrl = new UIButton();
                ctrl.Name = caption;
                ctrl.Text = caption;
                // The index stored in Tag is read back in header_MouseUp to identify the tapped
                // caption.
                ctrl.Tag = index;
                ctrl.BorderThickness = 0;
                ctrl.ForeColor = Color.Gray;
                ctrl.BackColor = Color.Transparent;
                ctrl.Font = DialogLayout.SmallBoldFont;
                ctrl.FocusedBackground.BackColor = Color.Transparent;
                ctrl.PressedBackground.BackColor = Color.Transparent;
                ctrl.FocusedBackground.BorderThickness = 0;
                ctrl.AutoSize = true;
                // Only the gray button subscribes to MouseUp. The highlighted copy gets no
                // handler.
                ctrl.MouseUp += header_MouseUp;
                ctrl.Layout = new ElementLayout(HAlignment.Center, VAlignment.Center, 0, 0, 0, 0, ctrl.Size.Width,
                                                uiGPPage.Size.Height);
                ctrl.ResumeLayout();
                uiGPPage.Children.Add(ctrl, index, 0);
                _headerCtrls.Add(ctrl);
                UIButton regularCtrl = ctrl;

                ctrl = null;
                ctrl = new UIButton();
                ctrl.Name = caption;
                ctrl.Text = caption;
                ctrl.Visible = false;
                ctrl.Tag = index;
                ctrl.BorderThickness = 0;
                ctrl.ForeColor = ColorScheme.ElementValueText;
                ctrl.BackColor = Color.Transparent;
                ctrl.Font = DialogLayout.SmallBoldFont;
                ctrl.FocusedBackground.BackColor = Color.Transparent;
                ctrl.PressedBackground.BackColor = Color.Transparent;
                ctrl.FocusedBackground.BorderThickness = 0;
                ctrl.AutoSize = true;
                // The highlighted copy and the bar take the gray button's auto-sized width, so
                // both line up with it in the shared cell.
                ctrl.Layout = new ElementLayout(HAlignment.Center, VAlignment.Center, 0, 0, 0, 0, regularCtrl.Size.Width,
                                                uiGPPage.Size.Height);
                ctrl.ResumeLayout();
                UILabel ctrlBar = new UILabel();
                ctrl.Name = caption;
                ctrlBar.Text = "";
                ctrlBar.Visible = false;
                ctrlBar.Tag = index;
                ctrlBar.BorderThickness = 2;
                ctrlBar.BorderColor = ColorScheme.ElementValueText;
                ctrlBar.ForeColor = Color.Transparent;
                ctrlBar.BackColor = Color.Transparent;
                ctrlBar.AutoSize = false;
                ctrlBar.Layout = new ElementLayout(HAlignment.Center, VAlignment.Bottom, 0, 0, 0, 0, regularCtrl.Size.Width,
                                                   2);
                ctrlBar.ResumeLayout();
                // Both are placed in the same cell as the gray button, at column index and row 0,
                // stacked over it.
                uiGPPage.Children.Add(ctrl, index, 0);
                uiGPPage.Children.Add(ctrlBar, index, 0);

                _headerCtrlsSelected.Add(ctrl);
                _headerCtrlBarsSelected.Add(ctrlBar);

                // The column is as wide as the caption plus a margin on each side. For example, a
                // 60-pixel caption with a margin of 12 gives an 84-pixel column.
                colWidth = regularCtrl.DesiredSize.Width + margin*2;
                uiGPPage.Columns.Add(new GridLinePosition(colWidth, GridLineValueType.Pixels, true));
                index++;
            }
            uiGPPage.Visible = true;
            uiGPPage.BorderThickness = 1;
            uiGPPage.ResumeLayout();
        }

        /// <summary>
        /// Does nothing for the index already selected or for an out-of-range index. Unlike
        /// ClickHeader, it also scrolls the strip.
        /// </summary>
        public void SelectHeader(int index)
        {
            if ((index != _currentIndex) && ((index >= 0) && (index < _headerCtrls.Count)))
            {
                //deselect the current one
                if ((_currentIndex >= 0) && (_currentIndex < _headerCtrls.Count))
                    ToggleHeader(true);
                // Neighbours are clamped to the list ends. With 3 headers, index 0 gives 0 and 1,
                // and index 2 gives 1 and 2. The selected header is scrolled to last so it stays
                // in view.
                int iPrev = index - 1;
                int iNext = index + 1;
                if (iPrev < 0)
                {
                    iPrev = 0;
                }
                if (iNext >= _headerCtrls.Count)
                {
                    iNext = index;
                }
                uiGPPage.EnsureVisible(_headerCtrls[iPrev]);
                uiGPPage.EnsureVisible(_headerCtrls[iNext]);
                uiGPPage.EnsureVisible(_headerCtrls[index]);
                //select the given one...
                _currentIndex = index;
                ToggleHeader(false);
            }
        }

        /// <summary>
        /// A tap counts only without a touch move, so dragging to scroll the strip selects nothing.
        /// The selection changes before the event is raised, and it is raised even for the
        /// already-selected index.
        /// </summary>
        private void header_MouseUp(object sender, UIMouseEventArgs e)
        {
            if (e.HasTouchMove == GestureDirection.None)
            {
                UIButton clicked = (UIButton) sender;
                int index = Convert.ToInt32(clicked.Tag);
                ClickHeader(index);
               
                if (PageHeaderClicked!=null)
                    PageHeaderClicked(this, new PageHeaderClickedEventArgs(index));
            }
        }

        /// <summary>
        /// deselect true shows the gray button and hides the highlighted copy and bar; false does
        /// the reverse.
        /// </summary>
        private void ToggleHeader(bool deselect)
        {
            if ((_currentIndex >= 0) && (_currentIndex < _headerCtrls.Count))
            {
                UIButton btnRegular = (UIButton) _headerCtrls[_currentIndex];
                btnRegular.Visible = deselect;
                UIButton btnSelected = (UIButton) _headerCtrlsSelected[_currentIndex];
                btnSelected.Visible = !deselect;
                UILabel btnSelectedBar = (UILabel) _headerCtrlBarsSelected[_currentIndex];
                btnSelectedBar.Visible = !deselect;
                uiGPPage.Refresh();
            }
        }

        /// <summary>
        /// Unlike SelectHeader, this re-applies an already-selected index and does not scroll.
        /// </summary>
        public void ClickHeader(int index)
        {
            if (index >= 0 && index < _headerCtrls.Count)
            {
                if ((_currentIndex >= 0) && (_currentIndex < _headerCtrls.Count))
                    ToggleHeader(true);
                _currentIndex = index;
                ToggleHeader(false);
            }
        }

        #endregion
    }
}
