namespace GNSSServerProxy.Operations
{
    /// <summary>
    /// All operation classes have to implement this interface.
    /// </summary>
    public interface IServerOperation
    {
    }
}
