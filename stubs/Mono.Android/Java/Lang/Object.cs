// Stand-in for Mono.Android (Android host): Java.Lang.Object, the managed peer base of every Java-side type.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable, IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public int Length() => _value.Length;

        public override string ToString() => _value;

        public override bool Equals(object obj) => obj is String s && s._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }

    /// <summary>Wraps a boxed .NET value put into a Java collection (e.g. a view tag).</summary>
    public sealed class JavaObjectWrapper : Object
    {
        public JavaObjectWrapper(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => Value?.ToString();
    }

    public class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        /// <summary>The Java class name: the [Register] name (dotted) or the .NET full name.</summary>
        public string Name => RegisterAttribute.JavaNameOf(Type);

        public static Class FromType(Type type) => new Class(type);
    }

    public class ClassLoader : Object
    {
        public static ClassLoader SystemClassLoader { get; } = new ClassLoader();

        /// <summary>Finds the managed type of a Java class name: a [Register] name, a .NET full name, or the lower-cased Java form of one.</summary>
        public Type LoadManagedType(string className) => RegisterAttribute.FindType(className);
    }
}
