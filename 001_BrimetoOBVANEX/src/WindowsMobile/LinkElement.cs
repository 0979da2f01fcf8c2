/*
 * Dialog element that shows its caption as a word-wrapped link filling the content panel's width.
 * Pressing it runs the element's normal click handling and then raises LinkClick.
 */
using System;
using Resco.UIElements;
using System.Drawing;
using Brimeto.OBVANEX.Dialog.WindowsMobile;

namespace Brimeto.OBVANEX.WindowsMobile
{
    public class LinkElement : Element
    {
        private UILinkLabel _linkControl = null;

        public event EventHandler LinkClick;

        public LinkElement(string caption) : base(caption) { }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            _linkControl = new UILinkLabel();
            _linkControl.AutoSize = false;
            _linkControl.WordWrap = true;
            _linkControl.Width = contentPanel.Width - 2 * DialogLayout.ElementContentXMargin;
            _linkControl.Location = new Point(DialogLayout.ElementContentXMargin, contentPanel.BorderThickness);
            _linkControl.HorizontalAlignment = HAlignment.Left;
            _linkControl.VerticalAlignment = VAlignment.Middle;
            _linkControl.TextAlignment = Resco.Drawing.Alignment.CenterMiddle;
            _linkControl.Font = DialogLayout.SmallRegularFont;
            _linkControl.Text = Caption;
            _linkControl.IsFocusable = false;
            _linkControl.ForeColor = Color.Black;

            int extraLines = GetLabelWidth(_linkControl.Text) / (contentPanel.Width - 2 * DialogLayout.ElementContentXMargin);
            // Each extra line from the width ratio adds 6 pixels. For example, a 40-high panel
            // with border 1 and one extra line gives 40 - 2 + 6 = 44, and the panel then grows to
            // 56.
            _linkControl.Height = extraLines != 0 ? (contentPanel.Height - (contentPanel.BorderThickness * 2) + (6 * extraLines)) :
                (contentPanel.Height - (contentPanel.BorderThickness * 2));
            // The handler is hooked to MouseDown, so the link acts on press rather than on
            // release.
            _linkControl.MouseDown += new UIMouseEventHandler(Link_Click);
            contentPanel.Height = _linkControl.Height + 12;
            contentPanel.Children.Add(_linkControl);
        }

        private void Link_Click(object sender, UIMouseEventArgs e)
        {
            OnClick();
            if (LinkClick != null)
            {
                LinkClick(this, e);
            }
        }
    }
}
