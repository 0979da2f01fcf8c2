using System.Xml.Serialization;

namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// A rule of a step, as written in the form: a usage expression gives an AttributeUse name, a
    /// value expression the attribute's value. Its variables are attribute names.
    /// </summary>
    public partial class FieldActionExpression
    {
        [XmlText]
        public string Text { get; set; }
    }
}
