/*
 * Builds form elements from the Brimeto.OBVANEX.Elements types. Each field kind has its own
 * factory method: text entry, numeric, yes/no, checkbox, date, date-time, list, image, signature,
 * group, page and sub-inspection.
 */
using System;
using System.Collections.Generic;
using Brimeto.OBVANEX.Elements;

namespace Brimeto.OBVANEX.FieldApp.Common
{
  public interface IElementFactory
  {
    EntryElement CreateEntryElement(string caption, string value, int maxLength);
    /// <summary>
    /// Numeric, yes/no and date values are nullable, so an empty field can be passed as null. The
    /// checkbox takes a plain bool.
    /// </summary>
    EntryElement CreateNumericElement(string caption, decimal? value);
    Element CreateYesNoElement(string caption, bool? value);
    Element CreateCheckboxElement(string caption, bool value);
    DateElement CreateDateElement(string caption, DateTime? value);
    DateTimeElement CreateDateTimeElement(string caption, DateTime? value);
    /// <summary>
    /// List elements accept both string and object choices, a multi-select switch, permission for
    /// values outside the domain, and a maximum length.
    /// </summary>
    ListElement CreateListElement(string caption, object value, List<string> stringChoices, List<object> objectChoices, bool allowMultiSelect, bool allowNonDomainValues, int maximumLength);
    ImageElement CreateImageElement(string caption, List<ImageElementItem> items, bool allowMultipleImages);
    SignatureElement CreateSignatureElement(string caption, ImageElementItem item);
    GroupElement CreateGroupElement(string caption);
    PageElement CreatePageElement(string caption);
    SubInspectionElement CreateSubInspectionElement(string caption, string valueFormat, List<string> stringChoices, List<SubInspectionElementItem> objectChoices);
  }
}
