/*
 * String element whose value is picked from a list. Two parallel lists give the display text and
 * the stored value for each choice, matched by index. Setting Value converts it to display text
 * through GetStringValue and stores that in StringValue. In multi-select mode the value is a list
 * of objects, and their texts are joined. Clicking opens a PickListDialog, typed from the
 * multi-select and non-domain flags, and passes this element to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.OBVANEX.WindowsMobile.Properties;

namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class ListElement : StringElement
    {
        private object _value;
        private bool _allowMultiSelect;
        private bool _allowNonDomainValues;
        private int _maximumLength;
        private List<string> _stringChoices;
        private List<object> _objectChoices;

        /// <summary>
        /// Without object choices, the stored values are the strings themselves.
        /// </summary>
        public ListElement(string caption, object value, List<string> stringChoices)
            : this(caption, value, stringChoices, null, false, false, 0) 
        {
        }

        public ListElement(
            string caption, object value, List<string> stringChoices, List<object> objectChoices)
            : this(caption, value, stringChoices, objectChoices, false, false, 0)
        {
        }


        public ListElement(string caption, 
                            object value, 
                            List<string> stringChoices, 
                            List<object> objectChoices, 
                            bool allowMultiSelect, 
                            bool allowNonDomainValues,
                            int maximumLength) : base(caption) 
        {
            _stringChoices = stringChoices;
            _objectChoices = objectChoices;
            _allowMultiSelect = allowMultiSelect;
            _allowNonDomainValues = allowNonDomainValues;
            _maximumLength = maximumLength;

            // if obj choices not provided, create them from the string choices
            if (_objectChoices == null)
            {
                _objectChoices = new List<object>();
                foreach (string str in _stringChoices)
                {
                    _objectChoices.Add(str);
                }
            }

            // _value starts out null, so a null initial value does not trigger the setter.
            this.Value = value;
        }

        protected override void CreateElementContent(Resco.UIElements.UIPanel contentPanel)
        {
            base.CreateElementContent(contentPanel);
            AddChoiceIndicatorToPanel(contentPanel);
        }

        protected override void OnClick()
        {
            base.OnClick();
            PickListDialog.PickListType type = PickListDialog.PickListType.Single;

            // Exactly one of the four flag combinations matches, so the chain picks one of the
            // four picker types.
            if (!_allowMultiSelect && !_allowNonDomainValues)
                type = PickListDialog.PickListType.Single;

            if (_allowMultiSelect && !_allowNonDomainValues)
                type = PickListDialog.PickListType.Multiple;

            if (!_allowMultiSelect && _allowNonDomainValues)
                type = PickListDialog.PickListType.SingleOther;

            if (_allowMultiSelect && _allowNonDomainValues)
                type = PickListDialog.PickListType.MultipleOther;

            PickListDialog pickListForm = new PickListDialog(type, this, Resources.SelectChoice);
            pickListForm.Show();
        }

        private string GetStringValue()
        {
            // if no value, display empty string
            if (_value == null)
            {
                return string.Empty;
            }

            // single select
            if (!_allowMultiSelect)
            {
                // convert object value to string, if possible
                if (_objectChoices.Contains(_value))
                {
                    return _stringChoices[_objectChoices.IndexOf(_value)];
                }
                else
                {
                    return (string)_value;
                }
            }
            else // multi select
            {
                // Example: objects [1, 2] with strings ["One", "Two"] and value [2, "x"] shows
                // "Two | x". An empty value list returns null.
                string stringVal = null;
                IList<object> objects = (IList<object>)_value;
                foreach (object o in objects)
                {                    
                    if (!string.IsNullOrEmpty(stringVal))
                    {
                        stringVal += " | ";
                    }                    

                    if (_objectChoices.Contains(o))
                    {
                        stringVal += _stringChoices[_objectChoices.IndexOf(o)];
                    }
                    else
                    {
                        stringVal += (string)o;
                    }
                }
                return stringVal;
            }
        }

        public int SelectedIndex
        {
            get
            {
                if (_objectChoices != null)
                {
                    // Returns -1 when the value is not one of the choices.
                    return _objectChoices.IndexOf(_value);
                }
                return -1;
            }
        }

        public bool AllowMultiSelect
        {
            get
            {
                return _allowMultiSelect;
            }
        }

        public bool AllowNonDomainValues
        {
            get
            {
                return _allowNonDomainValues;
            }
        }

        public int MaximumLength
        {
            get
            {
                return _maximumLength;
            }
        }

        public override object Value
        {
            set
            {
                // != on object compares references, so an equal but different instance still
                // reassigns the value and refreshes the text.
                if (_value != value)
                {
                    _value = value;
                    StringValue = GetStringValue();
                }
            }
            get
            {
                return _value;
            }
        }

        public List<string> StringChoices
        {
            get { return _stringChoices; }
            // Replacing either list does not refresh StringValue. The two lists must stay the same
            // length and order.
            set { _stringChoices = value; }
        }

        public List<object> ObjectChoices
        {
            get { return _objectChoices; }
            set { _objectChoices = value; }
        }
    }
}
