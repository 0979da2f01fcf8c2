// Stand-in for Java.Interop's JniType: a reference to a Java class.
namespace Java.Interop
{
    public sealed class JniType
    {
        public JniType(string classname)
        {
            Name = classname;
            PeerReference = JniObjectReference.CreateNew();
        }

        public string Name { get; }

        public JniObjectReference PeerReference { get; }
    }
}
