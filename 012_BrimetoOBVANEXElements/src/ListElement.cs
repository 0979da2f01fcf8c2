/*
 * Implements a pick list whose displayed text follows its value. Each object choice pairs by index
 * with a string choice, and every assignment to Value rebuilds StringValue from that pairing. With
 * multi-select on, the value is treated as a list and shown joined by " | ". When values outside
 * the choices are allowed, the constructor copies the first such value into OtherTextValue.
 */
using System.Collections;
using System.Collections.Generic;

namespace Brimeto.OBVANEX.Elements {
    public class ListElement : StringElement {
        public List<string> StringChoices {
            get {
                return stringChoiceList;
            }
            set {
                stringChoiceList = value;
            }
        }
        public List<object> ObjectChoices {
            get {
                return objectChoiceList;
            }
            set {
                objectChoiceList = value;
            }
        }
        public bool AllowMultiSelect {
            get {
                return multiSelectAllowed;
            }
            private set {
                multiSelectAllowed = value;
            }
        }
        public bool AllowNonDomainValues {
            get {
                return nonDomainValuesAllowed;
            }
            private set {
                nonDomainValuesAllowed = value;
            }
        }
        public int OtherMaximumLength {
            get {
                return otherMaximumLength;
            }
            private set {
                otherMaximumLength = value;
            }
        }
        public string OtherTextValue {
            get {
                return otherTextValue;
            }
            set {
                otherTextValue = value;
            }
        }
        public ListElement(string caption, object value, List<string> stringChoices) : this(caption, value, stringChoices, null, false, false, 0) {
        }
        public ListElement(string caption, object value, List<string> stringChoices, List<object> objectChoices) : this(caption, value, stringChoices, objectChoices, false, false, 0) {
        }
        /// <summary>
        /// The choices are assigned before Value, because the Value setter looks them up to build
        /// StringValue.
        /// </summary>
        public ListElement(string caption, object value, List<string> stringChoices, List<object> objectChoices, bool allowMultiSelect, bool allowNonDomainValues, int maximumLength) : base(caption, null) {
            ShowChoiceIndicator = true;
            StringChoices = stringChoices;
            ObjectChoices = objectChoices;
            AllowMultiSelect = allowMultiSelect;
            AllowNonDomainValues = allowNonDomainValues;
            OtherMaximumLength = maximumLength;
            OtherTextValue = string.Empty;
            // Without object choices, each string serves as its own value, so indexes in
            // ObjectChoices line up with StringChoices.
            if (ObjectChoices == null) {
                ObjectChoices = new List<object>();
                foreach (string choice in StringChoices) {
                    ObjectChoices.Add(choice);
                }
            }
            Value = value;
            if (!AllowNonDomainValues) {
                return;
            }
            if (value == null) {
                return;
            }
            // For a list, only the first entry missing from the choices is kept. For example,
            // value ["a", "x", "y"] with choices a and b gives OtherTextValue "x".
            if (value is IList) {
                foreach (object item in (IList)value) {
                    if (!ObjectChoices.Contains(item)) {
                        OtherTextValue = item.ToString();
                        return;
                    }
                }
                return;
            }
            if (!ObjectChoices.Contains(value)) {
                OtherTextValue = value.ToString();
            }
        }
        public override object Value {
            get {
                return currentValue;
            }
            // Every assignment, including those from the constructor and UpdateChoices, rebuilds
            // StringValue.
            set {
                currentValue = value;
                StringValue = BuildStringValue();
            }
        }
        /// <summary>
        /// In single-select, a value found in ObjectChoices shows the string at the same index, and
        /// any other value shows its own ToString. For example, ObjectChoices [1, 2] with
        /// StringChoices ["One", "Two"] and value 2 gives "Two".
        /// </summary>
        private string BuildStringValue() {
            if (currentValue == null) {
                return string.Empty;
            }
            if (!AllowMultiSelect) {
                if (ObjectChoices.Contains(currentValue)) {
                    return StringChoices[ObjectChoices.IndexOf(currentValue)];
                }
                return currentValue.ToString();
            }
            // In multi-select, the separator goes before each entry once the text is non-empty,
            // and an entry outside the choices is cast to string. For example, [1, "x"] with 1
            // paired to "One" gives "One | x", and an empty list returns null.
            string result = null;
            foreach (object item in (IList)currentValue) {
                if (!string.IsNullOrEmpty(result)) {
                    result += " | ";
                }
                if (ObjectChoices.Contains(item)) {
                    result += StringChoices[ObjectChoices.IndexOf(item)];
                } else {
                    result += (string) item;
                }
            }
            return result;
        }
        /// <summary>
        /// Replaces the choices, then selects the given value; without object choices each string
        /// choice is its own value, as in the constructor.
        /// </summary>
        public void UpdateChoices(List<string> stringChoices, List<object> objectChoices, object value) {
            StringChoices = stringChoices;
            ObjectChoices = objectChoices ?? new List<object>(stringChoices);
            // Set after both lists, so the rebuilt StringValue uses the new pairing.
            Value = value;
        }
        /// <summary>
        /// IndexOf compares with Equals, so this gives -1 whenever Value is not itself one of
        /// ObjectChoices.
        /// </summary>
        public int SelectedIndex {
            get {
                if (ObjectChoices != null) {
                    return ObjectChoices.IndexOf(Value);
                }
                return -1;
            }
        }
        private object currentValue;
        private List<string> stringChoiceList;
        private List<object> objectChoiceList;
        private bool multiSelectAllowed;
        private bool nonDomainValuesAllowed;
        private int otherMaximumLength;
        private string otherTextValue;
    }
}
