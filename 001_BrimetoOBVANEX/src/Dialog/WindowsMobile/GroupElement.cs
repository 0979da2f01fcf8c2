/*
 * Builds a titled group: a heading panel holding the upper-cased caption, followed in a vertical
 * stack by the control of each child element. Children are collected in ChildElements before
 * CreateElementContent runs. That method hands each child the stack panel as its parent and then
 * creates the child's control. In read-only mode the regular children are hidden and a single "not
 * applicable" string element is shown in their place. Which controls get added is decided only at
 * build time, so the ReadOnly setter rebuilds the whole content when the mode changes, and the
 * Visible setter applies the same rule to visibility.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Resco.UIElements;
using Resco.Drawing;
using Brimeto.OBVANEX.WindowsMobile.Properties;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    /// <summary>
    /// A specialized dialog element that arranges child elements in a group.
    /// 
    /// Used internally within the Dialog Model to easily generate short label
    /// titles for set of child elements.
    /// </summary>
    public class GroupElement : Element
    {
        /// <summary>
        /// Vertical stack holding the heading panel and the children's controls. It is null until
        /// CreateElementContent runs, and the ReadOnly setter uses that to tell whether there is
        /// content to rebuild.
        /// </summary>
        private UIStackPanel _groupStackPanel;
        /// <summary>
        /// Caption label. It stays null until content is built, so the Caption setter checks for
        /// null before updating the text.
        /// </summary>
        private UILabel _uiLabel;
        /// <summary>
        /// The first entry is always _notApplicableElement, added by the constructor; callers
        /// append their own children after it through ChildElements.
        /// </summary>
        private List<Element> _childElements = new List<Element>();
        private StringElement _notApplicableElement;

        /// <summary>
        /// Heading panel from the latest build, kept so the ReadOnly setter can recolor its
        /// gradient.
        /// </summary>
        private UIPanel _parentGroupHeadingPanel;

        //--------------------------------------------
        // Construction
        public GroupElement(string caption)
            : base(caption)
        {
            // The placeholder is read-only and hidden by default. It is added to the stack, and
            // made visible, only when the group is read-only.
            _notApplicableElement = new StringElement("", Resources.NotApplicable);
            _notApplicableElement.ReadOnly = true;
            _notApplicableElement.FontStyle = DialogLayout.MediumItalicFont;
            _notApplicableElement.Visible = false;
            _childElements.Add(_notApplicableElement);
        }

        //--------------------------------------------
        // Operations
        public override bool ShowElementFrame
        {
            // A group never shows an element frame; assignments are ignored.
            set { }
            get { return false; }
        }

        public List<Element> ChildElements
        {
            get { return _childElements; }
        }

        protected override void CreateElementContent(UIPanel contentPanel)
        {
            // The heading panel has a fixed height of GroupHeadingHeight (22) and the label is
            // placed ElementContentXMargin (7) in from each side, so the label width is panel
            // width minus 14.
            UIPanel groupHeadingPanel = new UIPanel();
            groupHeadingPanel.AutoSize = false;
            groupHeadingPanel.HorizontalAlignment = HAlignment.Left;
            groupHeadingPanel.VerticalAlignment = VAlignment.Top;
            groupHeadingPanel.Size = new Size(DialogLayout.ElementContentWidth, DialogLayout.GroupHeadingHeight);
            groupHeadingPanel.Margin = new Thickness(DialogLayout.ElementFrameTotalXMargin, 0);

            // The heading gradient follows ReadOnly at build time; the ReadOnly setter applies the
            // same choice later.
            if (ReadOnly)
            {
                groupHeadingPanel.BackgroundGradient = new GradientColor(
                    ColorScheme.ElementReadOnlyBackgroundStart,
                    ColorScheme.ElementReadOnlyBackgroundEnd, FillDirection.Horizontal);
            }
            else
            {
                groupHeadingPanel.BackgroundGradient = new GradientColor(
                    ColorScheme.ElementBackgroundStart,
                    ColorScheme.ElementBackgroundEnd, FillDirection.Horizontal);
            }
            groupHeadingPanel.BorderColor = ColorScheme.ElementBorder;
            groupHeadingPanel.BorderThickness = DialogLayout.ElementBorderThickness;

            _parentGroupHeadingPanel = groupHeadingPanel;

            _uiLabel = new UILabel();
            _uiLabel.Font = DialogLayout.SmallBoldFont;
            _uiLabel.Text = Caption.ToUpper();

            _uiLabel.AutoSize = false;
            _uiLabel.HorizontalAlignment = HAlignment.Left;
            _uiLabel.VerticalAlignment = VAlignment.Top;
            // The label spans the heading width minus the content margin on both sides.
            _uiLabel.Size = new Size(groupHeadingPanel.Width - 2 * DialogLayout.ElementContentXMargin, DialogLayout.LabelHeight);
            _uiLabel.Location = new Point(DialogLayout.ElementContentXMargin, DialogLayout.GroupLabelTop);
            _uiLabel.TextAlignment = Alignment.CenterMiddle;
            _uiLabel.IsFocusable = false;
            _uiLabel.Enabled = !ReadOnly;
            groupHeadingPanel.Children.Add(_uiLabel);

            _groupStackPanel = new UIStackPanel();
            _groupStackPanel.AutoSize = true;
            _groupStackPanel.Layout = new ElementLayout(HAlignment.Left, VAlignment.Top, 0, 0, 0, 0, 1, 1);

            // A negative vertical spacing of one scaled pixel makes each child overlap the one
            // above it by that amount.
            _groupStackPanel.ChildrenSpacing = new Size(0, MGISSDK.Utilities.Display.ScaleY(-1));
            _groupStackPanel.Children.Add(groupHeadingPanel);

            foreach (Element childElement in ChildElements)
            {
                // Each child must get its parent before CreateUIElement is called. Every child's
                // control is created here, even when it is not added below.
                childElement.ParentPanel = _groupStackPanel;
                UIElement childElementControl = childElement.CreateUIElement();

                // Regular children are always added but hidden when read-only. The placeholder is
                // added and shown only when read-only, so in edit mode it has no control in the
                // stack.
                if(childElement != _notApplicableElement)
                {
                    childElementControl.Visible = !ReadOnly;
                    _groupStackPanel.Children.Add(childElementControl);
                }
                else
                {
                    if (ReadOnly)
                    {
                        childElementControl.Visible = true;
                        _groupStackPanel.Children.Add(childElementControl);
                    }
                }
            }

            contentPanel.AutoSize = true;
            contentPanel.Children.Add(_groupStackPanel);
        }

        public override string Caption
        {
            set
            {
                base.Caption = value;

                // Before content exists only the base caption is stored; the label picks it up,
                // upper-cased, when it is built.
                if (_uiLabel != null)
                {
                    _uiLabel.Text = value.ToUpper();
                }
            }
            get { return base.Caption; }
        }

        public override bool Visible
        {
            set
            {
                base.Visible = value;
                // Regular children follow the group's visibility unless the group is read-only, in
                // which case they are all hidden.
                foreach (Element element in _childElements)
                {
                    // normally elements should be hidden when readonly, but the element might want to show itself.
                    element.Visible = ReadOnly ? false : value;
                }
                // This runs after the loop, which also covered the placeholder, so it overrides
                // that result: the placeholder is shown only when the group is both visible and
                // read-only.
                if (_notApplicableElement != null)
                {
                    _notApplicableElement.Visible = (value && ReadOnly);
                }
            }
            get { return base.Visible; }
        }

        public override bool ReadOnly
        {
            set 
            {
                // The comparison has to happen before base.ReadOnly is assigned, because
                // afterwards the old value is gone.
                bool changed = (value != base.ReadOnly);

                base.ReadOnly = value;

                if (changed)
                {
                    // The rebuild runs only if content was already created and attached. The panel
                    // is emptied and CreateElementContent runs again in the new mode, which
                    // replaces _uiLabel, _groupStackPanel and _parentGroupHeadingPanel.
                    if (_groupStackPanel != null && _groupStackPanel.Parent != null)
                    {
                        UIPanel groupPanel = _groupStackPanel.Parent as UIPanel;
                        if (groupPanel != null)
                        {
                            groupPanel.Children.Clear();
                            CreateElementContent(groupPanel);
                        }
                    }

                    // Recolors the heading for the current mode. When the rebuild above ran, this
                    // is the newly built heading.
                    if (_parentGroupHeadingPanel != null)
                    {
                        if (ReadOnly)
                        {
                            _parentGroupHeadingPanel.BackgroundGradient = new GradientColor(
                                    ColorScheme.ElementReadOnlyBackgroundStart,
                                    ColorScheme.ElementReadOnlyBackgroundEnd, FillDirection.Horizontal);
                        }
                        else
                        {
                            _parentGroupHeadingPanel.BackgroundGradient = new GradientColor(
                                    ColorScheme.ElementBackgroundStart,
                                    ColorScheme.ElementBackgroundEnd, FillDirection.Horizontal);
                        }
                    }
                }
            }
            
            get { return base.ReadOnly; }
        }
    }
}
