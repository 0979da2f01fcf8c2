using System;
using System.Globalization;
using System.Xml.Serialization;
using Brimeto.MGISSDK.Data.FieldActions;

namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// One attribute of a form: its name, how it is edited and stored, and the values it may take.
    /// </summary>
    public class AttributeDefinition
    {
        public AttributeDefinition()
        {
            EditUse = AttributeUse.EditOnly;
        }

        /// <summary>
        /// The culture ConvertValueType reads text in; invariant until a caller sets it.
        /// </summary>
        public static CultureInfo ValueConverterCultureInfo { get; set; } = CultureInfo.InvariantCulture;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string AliasName { get; set; }

        [XmlAttribute]
        public AttributeType EditType { get; set; }

        [XmlAttribute]
        public AttributeType StorageType { get; set; }

        [XmlAttribute]
        public int EditLength { get; set; }

        [XmlAttribute]
        public int EditScale { get; set; }

        [XmlAttribute]
        public bool IsList { get; set; }

        [XmlAttribute]
        public AttributeUse EditUse { get; set; }

        [XmlElement("RangeDomain", typeof(RangeDomain))]
        [XmlElement("CodedValueDomain", typeof(CodedValueDomain))]
        [XmlElement("ValueListDomain", typeof(ValueListDomain))]
        public Domain EditDomain { get; set; }

        /// <summary>
        /// Converts a value to the type that stores it. Null, DBNull and empty text become DBNull;
        /// text is read in ValueConverterCultureInfo; pictures pass unchanged.
        /// </summary>
        public static object ConvertValueType(object value, AttributeType attributeType)
        {
            if (value == null || value is DBNull || value is string && ((string)value).Length == 0 && attributeType != AttributeType.String)
                return DBNull.Value;
            CultureInfo culture = ValueConverterCultureInfo;
            switch (attributeType)
            {
                case AttributeType.String: return Convert.ToString(value, culture);
                case AttributeType.Integer: return Convert.ToInt32(value, culture);
                case AttributeType.Long: return Convert.ToInt64(value, culture);
                case AttributeType.Short:
                case AttributeType.SmallInteger: return Convert.ToInt16(value, culture);
                case AttributeType.Byte: return Convert.ToByte(value, culture);
                case AttributeType.Float: return Convert.ToSingle(value, culture);
                case AttributeType.Double: return Convert.ToDouble(value, culture);
                case AttributeType.Decimal: return Convert.ToDecimal(value, culture);
                case AttributeType.Boolean: return Convert.ToBoolean(value, culture);
                case AttributeType.Date:
                case AttributeType.DateTime: return Convert.ToDateTime(value, culture);
                default: return value;
            }
        }

        /// <summary>
        /// The family of a type: every number type gives Integer, both date types give DateTime.
        /// </summary>
        public static AttributeType GenericType(AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.Integer:
                case AttributeType.Long:
                case AttributeType.Short:
                case AttributeType.Byte:
                case AttributeType.SmallInteger:
                case AttributeType.Float:
                case AttributeType.Double:
                case AttributeType.Decimal:
                    return AttributeType.Integer;
                case AttributeType.Date:
                case AttributeType.DateTime:
                    return AttributeType.DateTime;
                default:
                    return attributeType;
            }
        }
    }
}
