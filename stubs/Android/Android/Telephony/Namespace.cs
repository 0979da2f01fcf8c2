// Stand-in for Mono.Android's Android.Telephony namespace, which callers import without using a type from it.
namespace Android.Telephony
{
    internal static class NamespaceAnchor
    {
    }
}
