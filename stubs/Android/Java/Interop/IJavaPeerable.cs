// Stand-in for Java.Interop's IJavaPeerable: a managed peer of a Java object.
namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
    }
}
