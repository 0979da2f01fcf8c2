/*
 * Builds each kind of form element from a caption and an initial value, one method per kind, each
 * passing its arguments straight to that element's constructor. Only the entry and numeric methods
 * set anything beyond the constructor's arguments: a length limit and a numeric entry type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brimeto.OBVANEX.Elements;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// Makes the form's elements from the element set; the host registers it as IElementFactory.
	/// Entry elements take their text history services from the host's DependencyManager.
	/// </summary>
	public class ElementFactory : IElementFactory
	{
		/// <summary>
		/// The limit is set after construction; the initial value is passed as given, with no
		/// trimming to maxLength here.
		/// </summary>
		public EntryElement CreateEntryElement(string caption, string value, int maxLength)
		{
			return new EntryElement(null, caption, value) { MaxLength = maxLength };
		}

		public EntryElement CreateNumericElement(string caption, decimal? value)
		{
			// A null value gives null text; otherwise the number is written in the current
			// culture, so 12.5 becomes "12,5" where the comma is the decimal separator.
			string text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : null;
			// Numeric and plain entries are the same element type; only EntryType tells them
			// apart.
			return new EntryElement(null, caption, text) { EntryType = EntryElement.Type.Numeric };
		}

		public Element CreateYesNoElement(string caption, bool? value)
		{
			return new YesNoElement(caption, value);
		}

		public Element CreateCheckboxElement(string caption, bool value)
		{
			return new CheckboxElement(caption, value);
		}

		public DateElement CreateDateElement(string caption, DateTime? value)
		{
			return new DateElement(caption, value);
		}

		public DateTimeElement CreateDateTimeElement(string caption, DateTime? value)
		{
			return new DateTimeElement(caption, value, null, null, null);
		}

		/// <summary>
		/// The choice lists and flags go to the constructor unchanged and in the same order, so a
		/// change to that constructor's parameter order must be mirrored here.
		/// </summary>
		public ListElement CreateListElement(string caption, object value, List<string> stringChoices, List<object> objectChoices, bool allowMultiSelect, bool allowNonDomainValues, int maximumLength)
		{
			return new ListElement(caption, value, stringChoices, objectChoices, allowMultiSelect, allowNonDomainValues, maximumLength);
		}

		public ImageElement CreateImageElement(string caption, List<ImageElementItem> items, bool allowMultipleImages)
		{
			return new ImageElement(caption, items, allowMultipleImages);
		}

		public SignatureElement CreateSignatureElement(string caption, ImageElementItem item)
		{
			return new SignatureElement(caption, item);
		}

		public GroupElement CreateGroupElement(string caption)
		{
			return new GroupElement(caption);
		}

		public PageElement CreatePageElement(string caption)
		{
			return new PageElement(caption);
		}

		public SubInspectionElement CreateSubInspectionElement(string caption, string valueFormat, List<string> stringChoices, List<SubInspectionElementItem> objectChoices)
		{
			return new SubInspectionElement(caption, valueFormat, stringChoices, objectChoices);
		}
	}
}
