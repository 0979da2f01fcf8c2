// Stand-in for Mono.Android's Android.Runtime.RegisterAttribute: the Java name and JNI signature of a bound member.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Nothing reads the Java name, signature and connector back here: with no JVM no Java class
    /// is registered, so they stay in the attribute's metadata only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
        }

        public bool DoNotGenerateAcw { get; set; }
    }
}
