namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// Who a field action's layout is for: the one who creates the entity, or the one who
    /// inspects an existing one.
    /// </summary>
    public enum FieldActionType
    {
        Administrator,
        Inspector
    }
}
