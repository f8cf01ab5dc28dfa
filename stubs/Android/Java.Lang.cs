// Stand-in for Mono.Android's Java.Lang: Object (the base of every bound Java class), Class, Integer, ICharSequence.
// There is no Java VM: an Object is a plain .NET object and Dispose does nothing but run Dispose(bool).
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        protected Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        public static Class FromType(Type type) => new Class(type);

        public override string ToString() => "class " + Type?.FullName;
    }

    public sealed class Integer : Object
    {
        private Integer()
        {
        }

        public static string ToString(int i) => i.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public interface ICharSequence
    {
        char CharAt(int index);

        int Length();
    }

    // A .NET value where Java hands out a boxed java.lang.String/Integer/Boolean (Bundle.Get).
    internal sealed class JavaValue : Object
    {
        internal JavaValue(object value)
        {
            Value = value;
        }

        internal object Value { get; }

        public override string ToString() => Value is IFormattable f ? f.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : Value?.ToString();

        internal static Object Wrap(object value) => value == null ? null : value as Object ?? new JavaValue(value);
    }
}
