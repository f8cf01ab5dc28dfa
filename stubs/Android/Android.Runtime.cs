// Stand-in for Mono.Android's Android.Runtime: the binding attributes and the JNI handle ownership enum.
using System;

namespace Android.Runtime
{
    // The Java name a class is registered under (layouts refer to custom views by it).
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
        public GeneratedEnumAttribute()
        {
        }
    }

    public enum JniHandleOwnership
    {
    }
}
