namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// A stored code and the text shown for it.
    /// </summary>
    public class CodedValue
    {
        public object Value { get; set; }
        public string Description { get; set; }
    }
}
