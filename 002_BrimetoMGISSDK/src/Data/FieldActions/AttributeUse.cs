namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// How a form shows a step; a usage expression gives one of these names.
    /// </summary>
    public enum AttributeUse
    {
        EditOnly,
        RequiredEdit,
        DisabledDisplay,
        Hidden,
        DefaultClosed
    }
}
