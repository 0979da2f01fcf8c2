using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The value of one attribute of an entity. An unset value reads as DBNull; a list attribute
    /// holds a List&lt;object&gt;. Setting a value other than the one held marks the entity as edited.
    /// </summary>
    public class AttributeValue
    {
        private object _value = DBNull.Value;

        [XmlIgnore]
        internal AttributeSet Owner { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public object Value
        {
            get { return _value; }
            set
            {
                object newValue = value ?? DBNull.Value;
                // A list is the same value while it holds the same items.
                if (Equals(_value, newValue) || (_value is IList && newValue is IList && ((IList)_value).Cast<object>().SequenceEqual(((IList)newValue).Cast<object>())))
                    return;
                _value = newValue;
                if (Owner != null)
                    Owner.OnValueChanged();
            }
        }

        [XmlIgnore]
        public bool IsSet
        {
            get { return !(_value is DBNull); }
        }

        /// <summary>
        /// The value, or null when it is unset.
        /// </summary>
        public object GetSafeValue()
        {
            return IsSet ? _value : null;
        }

        /// <summary>
        /// The serialized form: one element per value, with a List flag for list attributes.
        /// </summary>
        [XmlAttribute("List")]
        public bool SerializedIsList
        {
            get { return _value is IList; }
            set { if (value && !(_value is IList)) _value = new List<object>(); }
        }

        [XmlElement("Value")]
        public object[] SerializedValues
        {
            get
            {
                if (_value is IList)
                {
                    var values = new List<object>();
                    foreach (object item in (IList)_value)
                        values.Add(item);
                    return values.ToArray();
                }
                return IsSet ? new[] { _value } : new object[0];
            }
            set
            {
                if (_value is IList)
                    _value = new List<object>(value ?? new object[0]);
                else
                    _value = value != null && value.Length > 0 ? value[0] : DBNull.Value;
            }
        }
    }
}
