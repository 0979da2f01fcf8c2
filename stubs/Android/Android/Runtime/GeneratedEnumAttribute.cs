// Stand-in for Mono.Android's Android.Runtime.GeneratedEnumAttribute: marks an enum that stands for a Java int.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
