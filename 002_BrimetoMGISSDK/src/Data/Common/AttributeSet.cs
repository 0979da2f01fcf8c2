using System;
using System.Collections.Generic;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The attribute values of an entity, by attribute name.
    /// </summary>
    public class AttributeSet
    {
        private readonly List<AttributeValue> _values = new List<AttributeValue>();
        private readonly Action _changed;

        internal AttributeSet(Action changed)
        {
            _changed = changed;
        }

        internal List<AttributeValue> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// The value of the named attribute, or null when the set has none of that name.
        /// </summary>
        public AttributeValue GetAttribute(string name)
        {
            return _values.Find(v => v.Name == name);
        }

        /// <summary>
        /// Adds an unset value for the attribute, unless the set has one already.
        /// </summary>
        public void AddAttribute(AttributeDefinition attributeDefinition)
        {
            if (GetAttribute(attributeDefinition.Name) == null)
                Add(new AttributeValue { Name = attributeDefinition.Name });
        }

        internal void Add(AttributeValue value)
        {
            value.Owner = this;
            _values.Add(value);
        }

        internal void OnValueChanged()
        {
            if (_changed != null)
                _changed();
        }
    }
}
