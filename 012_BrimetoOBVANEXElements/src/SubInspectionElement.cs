using System.Collections.Generic;

namespace Brimeto.OBVANEX.Elements {
    /// <summary>
    /// Lists the sub-inspections of a form and the entry that starts a new one. Choosing an entry
    /// sets Value to its item, which raises ValueChanged.
    /// </summary>
    public class SubInspectionElement : Element {
        public List<string> StringChoices {
            get {
                return stringChoiceList;
            }
        }
        public List<SubInspectionElementItem> ObjectChoices {
            get {
                return objectChoiceList;
            }
        }
        /// <summary>
        /// valueFormat shows each entry that has a sub-inspection, e.g. "Done: {0}" turns
        /// "Pole 1" into "Done: Pole 1"; the entry for a new one is shown as given.
        /// </summary>
        public SubInspectionElement(string caption, string valueFormat, List<string> stringChoices, List<SubInspectionElementItem> objectChoices) : base(caption) {
            this.valueFormat = valueFormat;
            SetChoices(stringChoices, objectChoices);
        }
        /// <summary>
        /// A value that is not a SubInspectionElementItem throws InvalidCastException.
        /// </summary>
        public override object Value {
            get {
                return selectedItem;
            }
            set {
                selectedItem = (SubInspectionElementItem) value;
                RaiseValueChanged();
            }
        }
        /// <summary>
        /// Replaces the entries and clears the choice, so the same entry can be chosen again.
        /// </summary>
        public void ResetValues(List<string> stringChoices, List<SubInspectionElementItem> objectChoices) {
            SetChoices(stringChoices, objectChoices);
            Value = null;
        }
        /// <summary>
        /// Both lists are index-aligned: the string at i shows the item at i.
        /// </summary>
        private void SetChoices(List<string> stringChoices, List<SubInspectionElementItem> objectChoices) {
            stringChoiceList = new List<string>();
            for (int i = 0; i < stringChoices.Count; i++) {
                if (objectChoices[i].Relationship != null && valueFormat != null) {
                    stringChoiceList.Add(string.Format(valueFormat, stringChoices[i]));
                } else {
                    stringChoiceList.Add(stringChoices[i]);
                }
            }
            objectChoiceList = objectChoices;
        }
        private readonly string valueFormat;
        private SubInspectionElementItem selectedItem;
        private List<string> stringChoiceList;
        private List<SubInspectionElementItem> objectChoiceList;
    }
}
