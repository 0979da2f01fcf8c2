/*
 * Builds a scrolling form that can span several pages from a flat sequence of Element objects, and
 * keeps scrolling, keyboard and focus in step with the active element. AddElements rebuilds the
 * designer controls. AddPageHeaderControl then creates a tab header and one stack panel per
 * captioned PageElement when there is more than one PageElement. Each element's UI is then placed
 * on the panel of its page, and elements on the same page are linked into a Next/Prev chain.
 * Element events come back here: activation records _activeElement and schedules a scroll through
 * a 50 ms timer, and clicks show or hide the keyboard and scroll the following element into view.
 * _currentPageStackPanel tracks the panel being filled, and afterwards the panel of the shown
 * page, while _pageStackPanels is indexed by page number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Resco.KeyboardPro.CF3;
using Resco.UIElements;
using Resco.UIElements.Controls;
using Brimeto.OBVANEX.WindowsMobile;
using Brimeto.OBVANEX.WindowsMobile.Properties;
using LocalizationManager = Brimeto.MGISSDK.Localization.LocalizationManager;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class MvxWindowsMobileDialogView : MvxWindowsMobileView
    {
        /// <summary>
        /// The element last reported through Activated; cleared on Deactivated, on rebuild and on
        /// close, and the anchor for every scroll helper below.
        /// </summary>
        private Element _activeElement = null;
        public Element ActiveElement
        {
            get { return _activeElement; }
        }

        /// <summary>
        /// Created only when the sequence holds more than one PageElement and at least one has a
        /// non-blank caption; null otherwise, which the scroll and caption code treat as a
        /// single-page dialog.
        /// </summary>
        private PageHeader _pageHeader = null;

        /// <summary>
        /// Panel that receives new elements during AddElements and afterwards the panel of the
        /// shown page; null after OnViewClosed.
        /// </summary>
        private UIStackPanel _currentPageStackPanel = null;
        /// <summary>
        /// Indexed by captioned page number: entry 0 is the designer pageStackPanel and later
        /// entries are created by AddPageHeaderControl; empty for single-page dialogs.
        /// </summary>
        private List<UIStackPanel> _pageStackPanels = new List<UIStackPanel>();

        /// <summary>
        /// One-shot timer that delays ScrollActiveElementIntoView by 50 ms so the scroll runs after
        /// the current event has finished.
        /// </summary>
        private Timer _scrollElementTimer = null;

        /// <summary>
        /// Reads the second middle color of the panel's background gradient; after AddElements that
        /// color is Transparent.
        /// </summary>
        public System.Drawing.Color GetMiddleColor
        {
            get
            {
                return this.uiElementPanel.BackgroundGradient.MiddleColor2;
            }
        }

        /// <summary>
        /// Indicates whether application currently performes camera capture and needs to pass UIKeys.Menu event to the camera control
        /// Will be set in currently displayed page
        /// </summary>
        public bool CapturingImage
        {
            get;
            set;
        }

        /// <summary>
        /// True when the screen is taller than a scaled 320 pixels; smaller screens get the
        /// touch-scroll tuning in InitializeUIStackPanel.
        /// </summary>
        private bool _isLargerScreen = false;

        public MvxWindowsMobileDialogView()
        {
            InitializeComponent();

            // Ratio of actual height to scaled 320-pixel height; for example 400 / 320 = 1.25
            // marks a larger screen, while a ratio of exactly 1 does not.
            double heightRatio = (double)Display.ScreenHeight / Display.ScaleY(320);


            if (heightRatio > 1) //if the devcace has a resolution higher than 240 x 320
            {
                this._isLargerScreen = true;
            }

            // The timer starts disabled; ScrollActiveElementIntoViewAsync enables it and the Tick
            // handler disables it again.
            _scrollElementTimer = new Timer();
            _scrollElementTimer.Interval = 50;
            _scrollElementTimer.Tick += new EventHandler(scrollElementTimer_Tick);
            _scrollElementTimer.Enabled = false;
        }

        /// <summary>
        /// Replaces the whole content, and sets PageIndex on every element passed in. Order
        /// matters: old controls are disposed and the designer tree is recreated, the header and
        /// extra page panels are built from the full sequence, and only then are elements placed.
        /// Example with [Page A, e1, Page B, e2]: Page A gets 0, e1 gets 0, Page B switches filling
        /// to panel 1 and gets 1, and e2 gets 1.
        /// </summary>
        public void AddElements(IEnumerable<Element> elements)
        {
            foreach (Control ctrl in this.Controls)
            {
                ctrl.Dispose();
            }
            this.Controls.Clear();
            // Recreates uiElementPanel, pageContainer and pageStackPanel, so the panel fields
            // refer to new objects from here on.
            this.InitializeComponent();

            this.uiElementPanel.BackgroundGradient = new Resco.Drawing.GradientColor(ColorScheme.DialogBackgroundStart, Color.Transparent, Color.Transparent, ColorScheme.DialogBackgroundEnd, 50, 50, Resco.Drawing.FillDirection.Vertical);
            _currentPageStackPanel = this.pageStackPanel;
            AddSpacer(_currentPageStackPanel);
            // Must run before the loop, because it fills _pageStackPanels, which the loop indexes
            // when it reaches the second and later captioned pages.
            AddPageHeaderControl(elements);
            _activeElement = null;

            InitializeUIStackPanel(_currentPageStackPanel);

            // pageIndex counts the captioned PageElements seen so far; regPageIndex counts all
            // PageElements, blank captions included.
            int pageIndex = 0;
            int regPageIndex = 0;

            Element lastElement = null;
            foreach (Element element in elements)
            {
                // Elements before and after the first captioned page land on page 0; after the
                // n-th captioned page (n of 1 or more) an element gets page n-1.
                if (pageIndex == 0)
                {
                    element.PageIndex = 0;
                }
                else
                {
                    element.PageIndex = pageIndex - 1;
                }

                if (element is PageElement)
                {
                    // A PageElement instead takes its ordinal among all PageElements, which is the
                    // index its caption-change event later reports.
                    element.PageIndex = regPageIndex;
                    regPageIndex++;
                    // Only a non-blank caption opens a new page; a blank-captioned PageElement
                    // stays on the current panel.
                    if (element.Caption.Trim().Length > 0)
                    {
                        if (pageIndex > 0)
                        {
                            // Closes the page being left with a trailing spacer before switching
                            // to the next page's panel.
                            AddSpacer(_currentPageStackPanel);
                            _currentPageStackPanel = _pageStackPanels[pageIndex];
                            InitializeUIStackPanel(_currentPageStackPanel);
                        }
                        pageIndex++;
                    }

                    // Each PageElement puts a disabled italic label on its panel, shown only while
                    // the page is read-only; ShowNotApplicableLabel finds it again by its tag.
                    UILabel notApplicableLabel = new UILabel();
                    notApplicableLabel.Text = Resources.NotApplicable;
                    notApplicableLabel.Tag = "notApplicableTag";
                    notApplicableLabel.Font = DialogLayout.MediumItalicFont;
                    notApplicableLabel.Enabled = false;
                    notApplicableLabel.Visible = element.ReadOnly;
                    _currentPageStackPanel.Children.Add(notApplicableLabel);
                }

                // lastElement carries across iterations so AddElement can chain consecutive
                // elements of the same page.
                AddElement(element, ref lastElement);
            }
            if (_pageStackPanels.Count <= 0)
            {
                _currentPageStackPanel.ResumeLayout();
            }
            else
            {
                foreach (UIStackPanel panel in _pageStackPanels)
                {
                    panel.ResumeLayout();
                }
            }
            // Trailing spacer for the last panel filled.
            AddSpacer(_currentPageStackPanel);
            // With several pages, filling ended on the last panel; this resets the current panel
            // to page 0.
            if (_pageStackPanels.Count > 1)
            {
                _currentPageStackPanel = this._pageStackPanels[0];
            }
            GiveAwayFocus();
            HideKeyboard();
        }

        public void ShowNotApplicableLabel(Element element)
        {
            // Looks only at the panel at the page's index (the one panel of a single-page dialog)
            // and toggles the first label carrying the not-applicable tag.
            UIStackPanel pagePanel = _pageStackPanels.Count > 0 ? _pageStackPanels[element.PageIndex] : _currentPageStackPanel;
            foreach (UIElement ctrl in pagePanel.Children)
            {
                if (ctrl is UILabel)
                {
                    UILabel label = (UILabel)ctrl;
                    if (label.Tag != null && label.Tag.ToString() == "notApplicableTag")
                    {
                        label.Visible = element.ReadOnly;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Wires one element into the view. A GroupElement's children are hooked up one by one,
        /// take the group's page and join the Next/Prev chain, while only the group itself gets a
        /// UI element on the panel. A PageElement gets no UI and no chain link; only its caption
        /// event is observed. Whatever its type, the element passed in then gets the shared
        /// handlers and DialogView.
        /// </summary>
        public void AddElement(Element element, ref Element lastElment)
        {
            // Reset first so an element reused from an earlier build does not keep a stale group.
            element.groupElement = null;

            if (element is GroupElement)
            {
                foreach (Element childElement in ((GroupElement)element).ChildElements)
                {
                    childElement.Click += element_Click;
                    childElement.GotFocus += element_GotFocus;
                    childElement.Activated += element_Activated;
                    childElement.Deactivated += element_Deactivated;
                    childElement.DialogView = this;

                    childElement.groupElement = element;

                    // Children take the group's page so the same-page check in
                    // FindNeighborElements links them.
                    childElement.PageIndex = element.PageIndex;

                    FindNeighborElements(childElement, ref lastElment);
                }

                AddChild(element);
            }
            else if (!(element is PageElement))
            {
                AddChild(element);

                FindNeighborElements(element, ref lastElment);
            }
            else if (element is PageElement)
            {
                PageElement pageElement = element as PageElement;
                pageElement.PageHeaderCaptionChanged += new PageElement.PageHeaderCaptionChangedEventHandler(pageElement_PageHeaderCaptionChanged);
            }

            element.Click += new EventHandler(element_Click);
            element.GotFocus += new EventHandler(element_GotFocus);
            element.Activated += new EventHandler(element_Activated);
            element.Deactivated += new EventHandler(element_Deactivated);
            element.DialogView = this;
        }

        /// <summary>
        /// Rebuilds the tab texts with the new caption at pageIndex and the others trimmed, then
        /// clicks the current tab again so the selection survives AddHeaders; does nothing in a
        /// single-page dialog.
        /// </summary>
        private void pageElement_PageHeaderCaptionChanged(int pageIndex, string caption)
        {
            if (this.PageHeader != null && this.PageHeader.HeaderCtrlList[pageIndex] != null)
            {
                List<string> captions = new List<string>();

                int i = 0;

                foreach (UIButton headerCtr in this.PageHeader.HeaderCtrlList)
                {
                    if (pageIndex == i)
                    {
                        captions.Add(caption);
                    }
                    else
                    {
                        captions.Add(headerCtr.Text.Trim());
                    }
                    i++;
                }
                this.PageHeader.AddHeaders(captions);
                this.PageHeader.ClickHeader(this.PageHeader.CurrentPageIndex);
            }
        }

        /// <summary>
        /// Scrolls so the first visible element after the active one is fully visible, without
        /// pushing the active element's top out of view. Example: scroll Y 100, panel height 200,
        /// next element at Y 280 with height 30 and a scaled margin of 5 give an overflow of 15 and
        /// a target of 115; if the active element starts at 110, the target is lowered to 110.
        /// </summary>
        public void ScrollNextElementIntoView()
        {
            if (_activeElement != null && _currentPageStackPanel != null)
            {
                // Walks the Next chain, skipping elements with no UI or hidden UI; the chain ends
                // at the page boundary.
                for (Element tempElement = _activeElement; tempElement.NextElement != null; tempElement = tempElement.NextElement)
                {
                    if (tempElement.NextElement.UIElement != null && tempElement.NextElement.UIElement.Visible)
                    {
                        Point scrollPosition = _currentPageStackPanel.ScrollPosition;

                        // Distance by which the next element's bottom edge plus a small margin
                        // lies below the visible area.
                        int nextElementOverflow = tempElement.NextElement.UIElement.ActualLocation.Y + tempElement.NextElement.UIElement.Height + Display.ScaleY(5) - scrollPosition.Y - _currentPageStackPanel.ContentSize.Height;

                        // A group child's ActualLocation is treated as relative to its group, so
                        // the group's offset is added.
                        if (tempElement.NextElement.groupElement != null&&tempElement.NextElement.groupElement.UIElement!=null)
                        {
                            nextElementOverflow += tempElement.NextElement.groupElement.UIElement.Location.Y;
                        }
                        // Zero or less means the next element is already fully visible, so nothing
                        // scrolls.
                        if (nextElementOverflow <= 0)
                        {
                            break;
                        }
                      
                        int targetScrollY = scrollPosition.Y + nextElementOverflow;

                        int activeElementTop = _activeElement.UIElement.ActualLocation.Y;

                        if (tempElement.groupElement != null && tempElement.groupElement.UIElement != null)
                        {
                            activeElementTop += tempElement.groupElement.UIElement.Location.Y;
                        }
                        // Never scrolls past the active element's top.
                        if (activeElementTop - targetScrollY < 0)
                        {
                            targetScrollY = activeElementTop;
                        }
                        // When the active element is at least as tall as its parent, the target is
                        // instead tempElement's location shifted by how much the active element
                        // exceeds its parent's height.
                        if (_activeElement.UIElement.Height < _activeElement.UIElement.Parent.Height)
                        {
                            _currentPageStackPanel.SetScrollPosition(new Point(scrollPosition.X, targetScrollY), 400);
                        }
                        else
                        {
                            _currentPageStackPanel.SetScrollPosition(new Point(scrollPosition.X, tempElement.UIElement.Location.Y + (_activeElement.UIElement.Height - _activeElement.UIElement.Parent.Height)), 400);
                        }                    

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Switches to the element's page if there is a header and another page is shown. It then
        /// scrolls the current panel so the element's top sits a scaled 5 pixels below the top
        /// edge, adding the group offset for group children. A null element is ignored.
        /// </summary>
        public void ScrollElementIntoView(Element element)
        {
            if (element != null)
            {
                HideKeyboard();

                {
                    if (_pageHeader != null && this._pageHeader.CurrentPageIndex != element.PageIndex)
                    {
                        this.pageContainer.SelectedPageIndex = element.PageIndex;
                    }

                    if (_currentPageStackPanel != null && element.UIElement != null)
                    {
                        Point position = _currentPageStackPanel.ScrollPosition;

                        int value;

                        value = element.UIElement.ActualLocation.Y - Display.ScaleY(5);

                        if (element.groupElement != null && element.groupElement.UIElement != null)
                        {
                            value += element.groupElement.UIElement.Location.Y;
                        }
                        _currentPageStackPanel.SetScrollPosition(new Point(position.X, value), 400);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps at most one element active, because the previous one is switched off first. The
        /// field is assigned afterwards, so if switching it off raises Deactivated, that handler's
        /// null does not remain.
        /// </summary>
        private void element_Activated(object sender, EventArgs e)
        {
            Element activeElement = (Element)sender;

            if (_activeElement != null && _activeElement != activeElement)
            {
                _activeElement.Active = false;
            }

            _activeElement = activeElement;
            this.ScrollActiveElementIntoViewAsync();
        }

        private void element_Deactivated(object sender, EventArgs e)
        {
            _activeElement = null;
        }

       
            /// <summary>
            /// Disposes and removes the children of the designer pageStackPanel only; extra page
            /// panels are left untouched.
            /// </summary>
            public void RemoveElements()
            {
                this.pageStackPanel.SuspendLayout();

                foreach (UIElement ctrl in this.pageStackPanel.Children)
                {
                    ctrl.Dispose();
                }
                this.pageStackPanel.Children.Clear();
                this.pageStackPanel.ResumeLayout();
            }

        /// <summary>
        /// Gets the page header, if the dialog has more than one page
        /// </summary>
        protected PageHeader PageHeader
        {
            get { return _pageHeader; }
        }

        /// <summary>
        /// Deactivates the active element, if any
        /// </summary>
        protected void DeactivateActiveElement()
        {
            if (_activeElement != null)
            {
                _activeElement.Active = false;
            }
        }

        /// <summary>
        /// Called when element's visibility changed
        /// </summary>
        protected void OnElementVisibilityChanged()
        {
            // Lays out the current page again so shown or hidden elements open or close their
            // gaps.
            if(_currentPageStackPanel != null)
                _currentPageStackPanel.UpdateLayout();
        }

        /// <summary>
        /// A resize can move the active element, so its scroll is scheduled again.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_activeElement != null)
            {
                ScrollActiveElementIntoViewAsync();
            }
        }

        /// <summary>
        /// Releases the built content. A single-page dialog only empties its panel. A dialog with
        /// several pages, or a view with no current panel (closed before AddElements or closed
        /// twice), drops the header and disposes every page panel, every page container child and
        /// every control. AddElements can rebuild afterwards because it recreates the designer
        /// tree.
        /// </summary>
        protected override void OnViewClosed()
        {
            base.OnViewClosed();
            _activeElement = null;

            if (_pageStackPanels.Count <= 0 && _currentPageStackPanel != null)
            {
                _currentPageStackPanel.Children.Clear();
            }
            else
            {
                _pageHeader = null;
                foreach (UIStackPanel pageStackPanel in _pageStackPanels)
                {
                    pageStackPanel.Children.Clear();

                }
                foreach (UIStackPanel pageStackPanel in _pageStackPanels)
                {
                    pageStackPanel.Dispose();
                }
                _pageStackPanels.Clear();

                foreach (UIElement element in this.pageContainer.Children)
                {
                    element.Dispose();
                }
                this.pageContainer.Children.Clear();

                foreach (Control ctrl in this.Controls)
                {
                    ctrl.Dispose();
                }
                this.Controls.Clear();
                
            }
            _currentPageStackPanel = null;
        }

        /// <summary>
        /// Applies the spacing and stretch layout a page panel needs, plus slower touch scrolling
        /// on small screens, then adds the panel's leading spacer.
        /// </summary>
        private void InitializeUIStackPanel(UIStackPanel pageStackPanel)
        {
            pageStackPanel.ChildrenSpacing = new Size(0, Display.ScaleY(6));
            pageStackPanel.Layout = new ElementLayout(HAlignment.Stretch, VAlignment.Stretch, 0, 0, 0, 0, 1, 1);

            if (!_isLargerScreen)
            {
                pageStackPanel.TouchScrollFriction = 50;
                pageStackPanel.TouchScrollSensitivity = 10;
            }

            this.AddSpacer(pageStackPanel);
        }

        /// <summary>
        /// ParentPanel is set before the UI is created; ScrollActiveElementIntoView later calls
        /// EnsureVisible on that panel.
        /// </summary>
        private void AddChild(Element element)
        {
            //initialize new element
            element.ParentPanel = _currentPageStackPanel;
            UIElement ctrl = element.CreateUIElement();

            _currentPageStackPanel.Children.Add(ctrl);
        }

        private void AddSpacer(UIStackPanel pageStackPanel)
        {
            //add spacer to the end so that last element is fully visible when scrolling
            UIControl spacer = new UIControl() { Size = new Size(1, 1) };
            pageStackPanel.Children.Add(spacer);
        }

        /// <summary>
        /// Tapping the empty panel area ends editing of an active entry element and hides the
        /// keyboard; other active elements are left as they are.
        /// </summary>
        private void uiStackPanel_Click(object sender, UIMouseEventArgs e)
        {
            if (_activeElement != null && _activeElement is EntryElement)
            {
                EntryElement ele = _activeElement as EntryElement;

                HideKeyboard();
                ele.EndEdit();
            }
        }

        /// <summary>
        /// Lays out the panel being left, records and highlights the new tab, and makes the new
        /// page's panel current; e.NewIndex is used directly as an index into _pageStackPanels.
        /// </summary>
        private void uiPagePanelPage_SelectedPageIndexChanged(object sender, SelectedIndexChangedEventArgs e)
        {
            _currentPageStackPanel.UpdateLayout();
            _pageHeader.CurrentPageIndex = e.NewIndex;
            HideKeyboard();
            _pageHeader.SelectHeader(e.NewIndex);
            _currentPageStackPanel = _pageStackPanels[e.NewIndex];
        }

        /// <summary>
        /// Only switches the container page; the header and current-panel bookkeeping live in the
        /// SelectedPageIndexChanged handler.
        /// </summary>
        private void PageHeader_Clicked(object sender, PageHeaderClickedEventArgs e)
        {
            this.pageContainer.ShowPage(e.Index);            
        }

        /// <summary>
        /// Links the element after lastElment only when both are on the same page, so each page has
        /// its own chain; lastElment advances in every case.
        /// </summary>
        private void FindNeighborElements(Element element, ref Element lastElment)
        {
            element.NextElement = null;
            element.PrevElement = null;
            if (lastElment != null && lastElment.PageIndex == element.PageIndex)
            {
                lastElment.NextElement = element;
                element.PrevElement = lastElment;
            }
            lastElment = element;
        }

        /// <summary>
        /// Entry elements get the keyboard, numeric or not as the entry asks; any other element
        /// takes focus away and hides it. DoEvents lets queued messages run so the scroll below
        /// reads updated positions.
        /// </summary>
        private void element_Click(object sender, EventArgs e)
        {
            Element element = (Element)sender;

            if (element is EntryElement)
            {
                EntryElement entry = element as EntryElement;

                ShowKeyboard(entry.Numeric);
            }
            else
            {
                GiveAwayFocus();
                HideKeyboard();
            }

            Application.DoEvents();

            if (this._activeElement != null)
            {
                ScrollNextElementIntoView();
            }
        }

        private void element_GotFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Requires _activeElement to be non-null. Scrolls only when the active element is on the
        /// shown page or there is no header, and requests within the 50 ms window merge into one
        /// tick.
        /// </summary>
        private void ScrollActiveElementIntoViewAsync()
        {
            if (this.PageHeader == null || this._activeElement.PageIndex == this.PageHeader.CurrentPageIndex)
            {
                _scrollElementTimer.Enabled = true;
            }
        }

        private void scrollElementTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so each scheduling causes a single scroll.
            _scrollElementTimer.Enabled = false;
            ScrollActiveElementIntoView();
        }

        /// <summary>
        /// Scrolls if necessary to make the UIElement of the active element visible
        /// </summary>
        public void ScrollActiveElementIntoView()
        {
            if (_activeElement != null)
            {
                UIPanel parentPanel = _activeElement.ParentPanel;
                if (parentPanel != null && _activeElement.UIElement != null)
                {
                    parentPanel.EnsureVisible(_activeElement.UIElement);
                }
            }
        }



        /// <summary>
        /// Counts all PageElements, and with two or more builds one tab per non-blank caption. The
        /// first captioned page reuses the designer panel already in pageContainer; each later one
        /// gets a new panel with its own click handler. With zero or one PageElement, no header or
        /// page panels are built.
        /// </summary>
        private void AddPageHeaderControl(IEnumerable<Element> elements)
        {
            _pageHeader = null;
            foreach (UIStackPanel pageStackPanel in _pageStackPanels)
            {
                pageStackPanel.Dispose();
            }
            _pageStackPanels.Clear();
            int pageCounter = 0;
            foreach (Element element in elements)
            {
                if (element is PageElement)
                    pageCounter++;
            }
            if (pageCounter > 1)
            {

                this.pageContainer.SuspendLayout();
                this.uiElementPanel.SuspendLayout();
                this.SuspendLayout();

                List<string> pageHeaders = new List<string>();

                pageCounter = 0;
                foreach (Element element in elements)
                {
                    if (element is PageElement && element.Caption.Trim().Length > 0)
                    {
                        pageHeaders.Add(element.Caption);
                        if (pageCounter == 0)
                        {
                            _pageHeader = new PageHeader();
                            _pageHeader.Size = new Size(Display.ScreenWidth, Display.ScaleY(32));

                            this._pageHeader.PageHeaderClicked += new PageHeaderClickedEventHandler(PageHeader_Clicked);

                            _pageStackPanels.Add(_currentPageStackPanel);
                        }
                        else
                        {
                            UIStackPanel subPageStackPanel = null;
                            
                            subPageStackPanel = new UIStackPanel();
                            subPageStackPanel.Name = "pageStackPanel" + pageCounter.ToString();

                            subPageStackPanel.Click += uiStackPanel_Click;
                            _pageStackPanels.Add(subPageStackPanel);
                            this.pageContainer.Children.Add(subPageStackPanel);
                        }
                        pageCounter++;
                    }
                }

                // No header is added when every caption is blank, so _pageHeader stays null.
                if (pageHeaders.Count > 0)
                {
                    _pageHeader.Dock = System.Windows.Forms.DockStyle.Top;
                    _pageHeader.AddHeaders(pageHeaders);

                    this.Controls.Add(_pageHeader);

                    // Several tabs turn off the container's scroll bars; a single tab keeps a
                    // vertical one.
                    if (pageHeaders.Count > 1)
                    {
                        this.pageContainer.ScrollBarsMode = ScrollBarsMode.None;
                    }
                    else
                    { 
                        this.pageContainer.ScrollBarsMode = ScrollBarsMode.Vertical;
                    }
                    _pageHeader.Refresh();
                }
                this.pageContainer.ResumeLayout();
                this.uiElementPanel.ResumeLayout();
                this.ResumeLayout();                
            }
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private Resco.UIElements.Controls.UIElementPanelControl uiElementPanel;
        private Resco.UIElements.UIPagePanel pageContainer;
        private Resco.UIElements.UIStackPanel pageStackPanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the nesting uiElementPanel, pageContainer, pageStackPanel at a 240x268 base size
        /// scaled by DPI; AddElements calls it again to rebuild, wiring the new container's
        /// page-change event and the panel click each time.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiElementPanel = new Resco.UIElements.Controls.UIElementPanelControl();
            this.pageContainer = new Resco.UIElements.UIPagePanel();
            this.pageStackPanel = new Resco.UIElements.UIStackPanel();
            this.uiElementPanel.SuspendElementLayout();
            base.SuspendLayout();
            this.uiElementPanel.Children.Add(this.pageContainer);
            this.uiElementPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiElementPanel.Name = "uiElementPanel";
            this.uiElementPanel.Size = new Size(240, 268);
            this.uiElementPanel.TabIndex = 2;
            this.pageContainer.BounceMode = Resco.UIElements.BounceMode.None;
            this.pageContainer.Children.Add(this.pageStackPanel);
            this.pageContainer.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Stretch, Resco.UIElements.VAlignment.Stretch, 0, 0, 0, 0, 240, 268);
            this.pageContainer.Name = "pageContainer";
            this.pageContainer.Padding = new Resco.UIElements.Thickness(0);
            this.pageContainer.HorizontalScroller.Size = new Size(1, 1);
            this.pageContainer.SelectedPageIndexChanged += new SelectedIndexChangedEventHandler(uiPagePanelPage_SelectedPageIndexChanged);
            this.pageStackPanel.ChildrenSpacing = new Size(0, 6);
            this.pageStackPanel.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Stretch, Resco.UIElements.VAlignment.Stretch, 0, 0, 0, 0, 240, 268);
            this.pageStackPanel.Name = "pageStackPanel";
            this.pageStackPanel.Click += uiStackPanel_Click;
            this.AutoScaleDimensions = new SizeF(120, 120);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.uiElementPanel);
            this.Name = "DialogView";
            this.Size = new Size(240, 268);
            this.uiElementPanel.ResumeElementLayout(false);
            base.ResumeLayout(false);
        }
        #endregion
    }
}
