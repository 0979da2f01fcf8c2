// Stand-in for OpenNETCF.Threading.EventResetMode: whether an event clears itself after a wait.
namespace OpenNETCF.Threading
{
    public enum EventResetMode
    {
        AutoReset,
        ManualReset,
    }
}
