/*
 * Exercises the dialog view and its element types through their Resco UI trees, using reflection
 * on non-public members where a tap or click has no public entry point. The helpers walk panel
 * children, find the page panels and the not-applicable labels, and raise clicks or mouse events
 * directly. The tests cover page and neighbour links after AddElements, numeric distance
 * formatting, date range limits, pick-list choices, and the lifecycle calls the main form makes
 * through its view history and action bar. Most tests create an MvxMainForm before the views they
 * show.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Brimeto.OBVANEX.WindowsMobile;
using Resco.UIElements;
using Resco.UIElements.Controls;
using Xunit;

namespace Brimeto.OBVANEX.WindowsMobile.Tests
{
    public class DialogViewTests
    {
        /// <summary>
        /// The non-public click raiser is looked up once. Tap invokes it with mouse arguments built
        /// from the element itself, so no pointer coordinates have to be computed.
        /// </summary>
        private static readonly MethodInfo RaiseClick = typeof(UIElement).GetMethod("RaiseClick", BindingFlags.Instance | BindingFlags.NonPublic);

        private static void Tap(UIElement element)
        {
            RaiseClick.Invoke(element, new object[] { new UIMouseEventArgs(element) });
        }

        /// <summary>
        /// Walks the tree depth-first, each child before its own descendants: a panel holding [A,
        /// P{B}] yields A, P, B. Children that are not panels are leaves.
        /// </summary>
        private static IEnumerable<UIElement> Descendants(UIPanel panel)
        {
            foreach (UIElement child in panel.Children)
            {
                yield return child;
                if (child is UIPanel)
                    foreach (UIElement e in Descendants((UIPanel)child))
                        yield return e;
            }
        }

        /// <summary>
        /// The page panels under the dialog's page container, in page order.
        /// </summary>
        private static List<UIPanel> Pages(Control view)
        {
            // Single throws unless the view holds exactly one panel host. The host's first child
            // is the page container, and every child of that container is cast to UIPanel.
            UIElementPanelControl host = view.Controls.OfType<UIElementPanelControl>().Single();
            return ((UIPanel)host.Children[0]).Children.Cast<UIPanel>().ToList();
        }

        private static UILabel NotApplicableLabel(UIPanel page)
        {
            // Each page must hold exactly one label with this tag, or Single throws.
            return page.Children.OfType<UILabel>().Single(l => "notApplicableTag".Equals(l.Tag));
        }

        [Fact]
        public void AddElementsSetsUpPagesNeighboursAndNotApplicableRows()
        {
            new MvxMainForm();
            var view = new MvxWindowsMobileDialogView();
            var pageA = new PageElement("Feature");
            var site = new StringElement("Site", "North");
            var height = new EntryElement("Height", "1.5");
            var group = new GroupElement("Location");
            var notes = new EntryElement("Notes");
            var code = new EntryElement("Code");
            group.ChildElements.Add(notes);
            group.ChildElements.Add(code);
            var pageB = new PageElement("Details") { ReadOnly = true };
            var remark = new EntryElement("Remark");
            var kind = new ListElement("Kind", "A", new List<string> { "A", "B" });

            view.AddElements(new Element[] { pageA, site, height, group, pageB, remark, kind });

            // Each page element starts a new page index, and every element after it takes that
            // index until the next page element, including a group's children. So pageA through
            // code get 0, and pageB, remark and kind get 1.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 1, 1, 1 },
                new Element[] { pageA, site, height, group, notes, code, pageB, remark, kind }.Select(e => e.PageIndex));
            // A group's children (its not-applicable row first) are linked in its place, and links
            // stop at the page boundary.
            Element notApplicable = group.ChildElements[0];
            // The chain on page 0 is site, height, notApplicable, notes, code, then null. The
            // group itself is skipped in the next links, and code ends the chain because pageB
            // starts a new page.
            Assert.Same(height, site.NextElement);
            Assert.Same(notApplicable, height.NextElement);
            Assert.Same(notes, notApplicable.NextElement);
            Assert.Same(notApplicable, notes.PrevElement);
            Assert.Same(code, notes.NextElement);
            Assert.Null(code.NextElement);
            // Remark has no previous element because pageB lies between it and code.
            Assert.Null(remark.PrevElement);
            Assert.Same(kind, remark.NextElement);
            // Each child keeps a reference to the group that owns it.
            Assert.Same(group, notes.groupElement);

            // Two page elements give two page panels, and each element's UIElement lands in the
            // panel of its page.
            List<UIPanel> pages = Pages(view);
            Assert.Equal(2, pages.Count);
            Assert.Contains(height.UIElement, pages[0].Children);
            Assert.Contains(kind.UIElement, pages[1].Children);
            // The label follows the page's ReadOnly flag. It is hidden on pageA, shown on the
            // read-only pageB, and hidden again as soon as the flag is cleared, with no refresh
            // call.
            Assert.False(NotApplicableLabel(pages[0]).Visible);
            Assert.True(NotApplicableLabel(pages[1]).Visible);
            pageB.ReadOnly = false;
            Assert.False(NotApplicableLabel(pages[1]).Visible);

            // A read-only group shows only its not-applicable row.
            group.ReadOnly = true;
            // Visibility is collected across all nested panels of the group, so rows placed under
            // an intermediate panel are also checked.
            List<UIElement> shown = Descendants((UIPanel)group.UIElement).Where(e => e.Visible).ToList();
            Assert.Contains(notApplicable.UIElement, shown);
            Assert.DoesNotContain(notes.UIElement, shown);
            Assert.DoesNotContain(code.UIElement, shown);

            // A single page has no header and one panel, which holds its not-applicable row.
            var single = new MvxWindowsMobileDialogView();
            var only = new PageElement("Only");
            var ellipsis = new StringElement("Site", "North") { ShowEllipsis = true };
            single.AddElements(new Element[] { only, ellipsis });
            // Single also asserts that exactly one page panel exists.
            UIPanel singlePage = Pages(single).Single();
            only.ReadOnly = true;
            Assert.True(NotApplicableLabel(singlePage).Visible);
            // Setting StringValue on an element that shows an ellipsis must read back the new
            // text.
            ellipsis.StringValue = "South";
            Assert.Equal("South", ellipsis.StringValue);
        }

        [Fact]
        public void EntryElementFormatsADistanceThatParsesBack()
        {
            var entry = new EntryElement("Height")
            {
                Numeric = true,
                NumberType = EntryElement.NumericFormat.Length,
                DistanceUnits = DistanceUnits.Feet,
                DecimalPlaces = 2
            };
            // The formatted text ends with its unit, and parsing it back gives 1.0 to two decimal
            // places, so a formatted length survives the round trip.
            string text = entry.FormatNumber(1.0);
            Assert.EndsWith(" ft", text);
            Assert.Equal(1.0, DistanceConverter.Parse(text, DistanceUnits.Meters), 2);

            // The General format prints the value without a unit: 1234.5 becomes "1234.5", not
            // "1234.50", even though DecimalPlaces is still 2.
            entry.NumberType = EntryElement.NumericFormat.General;
            Assert.Equal("1234.5", entry.FormatNumber(1234.5));
        }

        private static void Press(Control host, string method, Point point)
        {
            // Calls a non-public Control mouse handler by name with a single left click at the
            // point, handing the event straight to the host.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(host, new object[] { new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
        }

        /// <summary>
        /// A tap inside the text box (the entry moves the focus away and back) leaves its editor
        /// open, and Save pressed while editing takes the typed value with its unit.
        /// </summary>
        [Fact]
        public void ATapInAnEntrysTextBoxOpensItsEditorForTyping()
        {
            var form = new MvxMainForm();
            var view = new MvxWindowsMobileDialogView();
            var height = new EntryElement("Height", "1.50") { Numeric = true, NumberType = EntryElement.NumericFormat.Length, Hint = "m" };
            view.AddElements(new Element[] { new PageElement("Feature"), height });
            view.ShowView();
            form.Show();
            System.Windows.Forms.Application.DoEvents();
            UIElementPanelControl host = view.Controls.OfType<UIElementPanelControl>().Single();
            UITextBox box = Descendants(host.Children[0] as UIPanel).OfType<UITextBox>().Single();
            // HostLocation is the text box's position inside the host. Adding half its size gives
            // the box centre in host coordinates; for example, a box at (10, 30) sized 100x20
            // gives (60, 40).
            Point inside = (Point)typeof(UIElement).GetProperty("HostLocation", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
            inside.Offset(box.Width / 2, box.Height / 2);

            Press(host, "OnMouseDown", inside);
            Press(host, "OnMouseUp", inside);
            // Lets the work queued by the tap run before the test looks for the editor.
            System.Windows.Forms.Application.DoEvents();
            // The editor is a WinForms TextBox held as a child control of the host, separate from
            // the Resco UITextBox. Single requires exactly one.
            TextBox editor = host.Controls.OfType<TextBox>().Single();
            Assert.True(editor.Visible && editor.Focused);
            Assert.Equal("1.50", editor.Text);

            editor.Text = "2.75";
            // Save takes the focus before its click is handled.
            form.MainActionBar.Focus();
            // Moving the focus to the action bar commits the typed text, and the value gains the
            // Hint unit: "2.75" becomes "2.75 m".
            Assert.Equal("2.75 m", height.Value);
            form.Dispose();
        }

        private static DateTime? Pick(DateElement element, DateTime date)
        {
            // The picker of the element: tapping beside the roller takes the roller's date.
            var picker = (DateTimePickerWrapper)typeof(DateElement).GetField("_dateTimePicker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element);
            // SetValue turns the roller, then the wrapper's non-public OnClick is invoked as a tap
            // beside it. The element's DateTimeValue afterwards shows whether the date was taken
            // or refused.
            picker.SetValue(date);
            typeof(DateTimePickerWrapper).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(picker, new object[] { EventArgs.Empty });
            return element.DateTimeValue;
        }

        [Fact]
        public void DateElementRefusesDatesOutsideItsRange()
        {
            var start = new DateTime(2000, 1, 1);
            // A refused date leaves the starting value in place. 1700-06-01 and 9998-01-01 are
            // refused, while 1753-01-01, the lower end, is taken, so that bound is inclusive.
            Assert.Equal(start, Pick(new DateElement("Date", start, DateElementFormat.Short), new DateTime(1700, 6, 1)));
            Assert.Equal(start, Pick(new DateElement("Date", start, DateElementFormat.Short), new DateTime(9998, 1, 1)));
            Assert.Equal(new DateTime(1753, 1, 1), Pick(new DateElement("Date", start, DateElementFormat.Short), new DateTime(1753, 1, 1)));

            var ranged = new DateElement("Date", start, DateElementFormat.LongDate);
            ranged.SetRange(new DateTime(2000, 1, 1), new DateTime(2030, 12, 31));
            // With the range 2000-01-01 to 2030-12-31, the day before the lower bound is refused.
            Assert.Equal(start, Pick(ranged, new DateTime(1999, 12, 31)));

            // Bounds beyond 1753..9997 are ignored, so the supported span still holds.
            var wide = new DateElement("Date", start, DateElementFormat.Short);
            wide.SetRange(new DateTime(1600, 1, 1), new DateTime(2030, 12, 31));
            Assert.Equal(start, Pick(wide, new DateTime(1700, 1, 1)));
        }

        [Fact]
        public void DateElementShownOnAPageCanBeCleared()
        {
            var form = new MvxMainForm();
            var view = new MvxWindowsMobileDialogView();
            var date = new DateElement("Date", new DateTime(2000, 1, 1), DateElementFormat.Short);
            view.AddElements(new Element[] { new PageElement("Feature"), date });
            view.ShowView();

            // The element is on a shown page, so clearing it must pass the null to the on-screen
            // control without error and read back as null.
            date.DateTimeValue = null;
            Assert.Null(date.DateTimeValue);
            form.Dispose();
        }

        private static UIPanel Stack(PickListDialog dialog)
        {
            // The dialog holds one panel host, and its first child is the stack of choice rows the
            // test taps.
            return (UIPanel)dialog.Controls.OfType<UIElementPanelControl>().Single().Children[0];
        }

        [Fact]
        public void ListElementTakesTheChoiceMadeInThePickList()
        {
            var choices = new List<string> { "Good", "Fair", "Poor" };
            var single = new ListElement("Condition", "Good", choices);
            using (var dialog = new PickListDialog(PickListDialog.PickListType.Single, single, "Select"))
                Tap(Stack(dialog).Children.OfType<UIRadioButton>().Single(r => "Poor".Equals(r.Tag)));
            Assert.Equal("Poor", single.Value);
            Assert.Equal("Poor", single.StringValue);

            var other = new ListElement("Condition", "Good", choices, null, false, true, 20);
            using (var dialog = new PickListDialog(PickListDialog.PickListType.SingleOther, other, "Select"))
            {
                UIPanel stack = Stack(dialog);
                // In SingleOther mode the last radio takes free text. Choosing it, typing into the
                // only text box and tapping the only button makes "Broken" the value, although it
                // is not one of the choices.
                Tap(stack.Children.OfType<UIRadioButton>().Last());
                stack.Children.OfType<UITextBox>().Single().Text = "Broken";
                Tap(stack.Children.OfType<UIButton>().Single());
            }
            Assert.Equal("Broken", other.Value);

            var multiple = new ListElement("Condition", null, choices, null, true, false, 0);
            using (var dialog = new PickListDialog(PickListDialog.PickListType.Multiple, multiple, "Select"))
            {
                UIPanel stack = Stack(dialog);
                // Ticking the first and last boxes and confirming gives "Good" and "Poor" in
                // choice order, and StringValue joins them with " | ".
                Tap(stack.Children.OfType<UICheckBox>().First());
                Tap(stack.Children.OfType<UICheckBox>().Last());
                Tap(stack.Children.OfType<UIButton>().Single());
            }
            Assert.Equal(new object[] { "Good", "Poor" }, (IEnumerable<object>)multiple.Value);
            Assert.Equal("Good | Poor", multiple.StringValue);
        }

        /// <summary>
        /// Records each lifecycle and action-bar callback by name. The WillDisappear and Save
        /// overrides also call the base method, so the base behaviour still runs for those two.
        /// </summary>
        private class RecordingView : MvxWindowsMobileView
        {
            public readonly List<string> Calls = new List<string>();
            protected override void OnViewLoaded() { Calls.Add("Loaded"); }
            protected override void OnViewWillAppear() { Calls.Add("WillAppear"); }
            protected override void OnViewDidAppear() { Calls.Add("DidAppear"); }
            protected override void OnViewWillDisappear() { Calls.Add("WillDisappear"); base.OnViewWillDisappear(); }
            protected override void OnViewClosed() { Calls.Add("Closed"); }
            protected override void OnSave() { Calls.Add("Save"); base.OnSave(); }
            protected override void OnSpinner(string text) { Calls.Add("Spinner " + text); }
            protected override void OnActionBarButtonClick(string buttonName) { Calls.Add("Button " + buttonName); }
        }

        [Fact]
        public void MainFormDrivesTheViewsThroughHistoryAndActionBar()
        {
            var form = new MvxMainForm();
            var list = new RecordingView();
            // NoHistory with KeepAliveWhenClosed false: search is closed and disposed as soon as
            // detail covers it.
            var search = new RecordingView { NoHistory = true, KeepAliveWhenClosed = false };
            var detail = new RecordingView();
            // Raises the action bar's ButtonClick directly with a name, as a tapped button would.
            Action<string> press = name => form.MainActionBar.ButtonClick(form.MainActionBar, new ButtonClickEventArgs(name));

            list.ShowView();
            search.ShowView();
            detail.ShowView();
            // List keeps history, so being covered gives WillDisappear but no Closed.
            Assert.Equal(new[] { "Loaded", "WillAppear", "DidAppear", "WillDisappear" }, list.Calls);
            // A view without history closes as soon as another covers it.
            Assert.Equal(new[] { "Loaded", "WillAppear", "DidAppear", "WillDisappear", "Closed" }, search.Calls);
            Assert.True(search.IsDisposed);
            Assert.True(detail.IsActive);

            press("Save");
            // Detail records Save, WillDisappear and Closed after its three appearance calls, but
            // stays undisposed, unlike search. List comes back with WillAppear and DidAppear and
            // no second Loaded.
            Assert.Equal(new[] { "Save", "WillDisappear", "Closed" }, detail.Calls.Skip(3));
            Assert.False(detail.IsDisposed);
            Assert.True(list.IsActive);
            Assert.Equal(new[] { "WillAppear", "DidAppear" }, list.Calls.Skip(4));

            list.Calls.Clear();
            // The name "Spinner|North" reaches OnSpinner with the text after the bar, "North".
            // "AppIcon" goes to OnActionBarButtonClick.
            press("Spinner|North");
            press("AppIcon");
            Assert.Equal(new[] { "Spinner North", "Button AppIcon" }, list.Calls);

            // A covered view closes itself without closing the active one; Back closes the active one.
            detail.ShowView();
            list.Close();
            Assert.Equal("Closed", list.Calls.Last());
            Assert.True(detail.IsActive);
            press("Back");
            Assert.Equal("Closed", detail.Calls.Last());
            // List was already closed, so after Back closes detail the form has no active view
            // left.
            Assert.Null(form.ActiveView);
        }
    }
}
