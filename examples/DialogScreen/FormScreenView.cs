/*
 * Builds a demo form when the view loads and keeps its top-level elements in _elements, so OnSave
 * can walk the same instances in the same order and print their values to the console. The list is
 * flat: the two PageElement entries split it into the two pages. OnViewWillAppear sets the title
 * and the Cancel and Save buttons. OnSave prints every captioned element, recursing into groups,
 * then saves the signature pad's drawing to a temp file before handing over to the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Dialog.Common;
using Brimeto.OBVANEX.Dialog.WindowsMobile;
using Brimeto.OBVANEX.WindowsMobile;

namespace DialogScreen
{
    /// <summary>
    /// A form screen of two pages with one element of each kind above a signature pad; Save prints
    /// the values and saves the signature.
    /// </summary>
    class FormScreenView : MvxWindowsMobileDialogView
    {
        /// <summary>
        /// Holds only top-level elements, in the order they were added; the children of a group are
        /// reached through its ChildElements.
        /// </summary>
        private readonly List<Element> _elements = new List<Element>();
        /// <summary>
        /// The pad is docked to the bottom edge at a fixed height of 120.
        /// </summary>
        private readonly DrawingControl _signature = new DrawingControl { Dock = DockStyle.Bottom, Height = 120 };

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // Starts at "1.50" and is treated as a length in meters with two decimal places,
            // showing "m" as its hint.
            EntryElement height = new EntryElement("Height", "1.50");
            height.Numeric = true;
            height.NumberType = EntryElement.NumericFormat.Length;
            height.DistanceUnits = DistanceUnits.Meters;
            height.DecimalPlaces = 2;
            height.Hint = "m";
            height.IsMeasurement = true;
            height.UseRangeSensor = true;

            GroupElement location = new GroupElement("Location");
            PositionElement position = new PositionElement();
            position.TitleText = "Position";
            position.StatusText = "Not collected";
            location.ChildElements.Add(position);
            location.ChildElements.Add(new EntryElement("Notes", ""));

            // A 240 by 36 image with a white background, the information icon at (2, 2) and the
            // title at x 40, y 10, so the text starts to the right of the icon.
            Bitmap header = new Bitmap(240, 36);
            using (Graphics g = Graphics.FromImage(header))
            {
                g.Clear(Color.White);
                g.DrawIcon(SystemIcons.Information, 2, 2);
                g.DrawString("Gate inspection", Font, Brushes.Black, 40, 10);
            }

            // The order of adding is the order on screen: "Feature" begins the first page, and the
            // PageElement "Details" further down begins the second.
            _elements.Add(new PageElement("Feature"));
            _elements.Add(new IconHdrElement(header));
            _elements.Add(new RootElement("Gate survey"));
            _elements.Add(new StringElement("Site", "North gate"));
            _elements.Add(height);
            _elements.Add(new DateElement("Surveyed", DateTime.Today, DateElementFormat.Short));
            _elements.Add(new TimeElement("Time"));
            _elements.Add(new ListElement("Condition", "Good", new List<string> { "Good", "Fair", "Poor" }));
            _elements.Add(new PageElement("Details"));
            _elements.Add(location);
            _elements.Add(new ImageElement("Photos", new List<ImageElementItem>(), true));
            _elements.Add(new LinkElement("About this form"));
            AddElements(_elements);
            // The signature pad sits below the pages.
            Controls.Add(_signature);
        }

        protected override void OnViewWillAppear()
        {
            base.OnViewWillAppear();
            Title = "Form screen";
            // Cancel and then Save are added between BeginUpdate and EndUpdate.
            MainActionBar.BeginUpdate();
            MainActionBar.AddCancelButton();
            MainActionBar.AddSaveButton();
            MainActionBar.EndUpdate();
        }

        protected override void OnSave()
        {
            foreach (Element element in _elements)
            {
                // The icon header has no caption and no value.
                if (element.Caption.Length > 0)
                    Print(element, "");
            }
            // Save is called every time, but the console shows the path only when IsDrawing is
            // true, and an empty string otherwise.
            string signature = Path.Combine(Path.Combine(Path.GetTempPath(), "DialogScreen"), "Signature.jpg");
            _signature.Save(signature);
            Console.WriteLine("Signature: {0}", _signature.IsDrawing ? signature : "");
            // Runs last, after the values are printed and the signature is saved.
            base.OnSave();
        }

        /// <summary>
        /// Pages print as a bracketed heading. A group prints its caption and then its children,
        /// each indented two more spaces. A position element is printed by its TitleText and
        /// StatusText instead of a caption and value.
        /// </summary>
        private static void Print(Element element, string indent)
        {
            if (element is PageElement)
            {
                Console.WriteLine("[{0}]", element.Caption);
            }
            else if (element is GroupElement)
            {
                Console.WriteLine("{0}{1}:", indent, element.Caption);
                foreach (Element child in ((GroupElement)element).ChildElements)
                {
                    // The first child is the group's own not-applicable row.
                    if (child.Caption.Length > 0 || child is PositionElement)
                        Print(child, indent + "  ");
                }
            }
            else if (element is ImageElement)
            {
                // For example, two items named a.jpg and b.jpg print "Photos: 2 photo(s) a.jpg,
                // b.jpg", while an empty list prints "0 photo(s)" followed by nothing.
                List<string> files = ((ImageElement)element).Items.ConvertAll(item => item.FileName);
                Console.WriteLine("{0}{1}: {2} photo(s) {3}", indent, element.Caption, files.Count, string.Join(", ", files.ToArray()));
            }
            else if (element is PositionElement)
            {
                Console.WriteLine("{0}{1}: {2}", indent, ((PositionElement)element).TitleText, ((PositionElement)element).StatusText);
            }
            else
            {
                Console.WriteLine("{0}{1}: {2}", indent, element.Caption, Format(element.Value));
            }
        }

        private static string Format(object value)
        {
            // A list value is joined with " | ", so ["Good", "Fair"] gives "Good | Fair" and an
            // empty list gives an empty string. Any other value goes through Convert.ToString,
            // which turns null into an empty string.
            IList list = value as IList;
            if (list != null)
            {
                List<string> parts = new List<string>();
                foreach (object item in list)
                    parts.Add(Convert.ToString(item));
                return string.Join(" | ", parts.ToArray());
            }
            return Convert.ToString(value);
        }
    }
}
