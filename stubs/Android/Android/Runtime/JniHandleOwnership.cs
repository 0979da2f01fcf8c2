// Stand-in for Mono.Android's Android.Runtime.JniHandleOwnership: what a peer does with the JNI reference it is given.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}
