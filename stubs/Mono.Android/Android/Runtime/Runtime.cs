// Stand-in for Mono.Android (Android host): Android.Runtime interop types, attributes and the uncaught-exception hook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            // This is only a managed type test: an instance whose class does not derive from or
            // implement TResult throws, whereas Android's JavaCast checks the Java object and can
            // return a new wrapper of the target type.
            return instance as TResult ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>(StringComparer.Ordinal);
        private static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        public RegisterAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The signature and connector are dropped; Android's attribute keeps them as Signature and
        /// Connector.
        /// </summary>
        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
        }

        public string Name { get; }

        /// <summary>The Java class name of a managed type: its [Register] name with dots, else namespace (lower case) + name.</summary>
        public static string JavaNameOf(Type type)
        {
            var register = type.GetCustomAttribute<RegisterAttribute>(false);
            if (register != null)
                return register.Name.Replace('/', '.');
            return (type.Namespace ?? string.Empty).ToLowerInvariant() + "." + type.Name;
        }

        /// <summary>Finds the managed type for a Java class name (a [Register] name, a .NET full name, or either in lower case); null if none.</summary>
        public static Type FindType(string className)
        {
            if (string.IsNullOrEmpty(className))
                return null;
            var key = className.Replace('/', '.').Replace('$', '+');
            lock (Sync)
            {
                if (Lookup(key) is { } found)
                    return found;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    if (Scanned.Add(assembly) && !assembly.IsDynamic && !IsFramework(assembly.GetName().Name))
                        Scan(assembly);
                return Lookup(key);
            }
        }

        /// <summary>The loadable types of the assembly (those whose dependencies are missing are skipped).</summary>
        internal static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        internal static bool IsFramework(string name) =>
            name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal) ||
            name == "mscorlib" || name == "netstandard";

        private static Type Lookup(string key) => Types.TryGetValue(key, out var type) || Types.TryGetValue(key.ToLowerInvariant(), out type) ? type : null;

        private static void Scan(Assembly assembly)
        {
            foreach (var t in LoadableTypes(assembly))
            {
                try
                {
                    if (t.FullName == null || t.IsGenericTypeDefinition)
                        continue;
                    Types.TryAdd(t.FullName, t);
                    Types.TryAdd(t.FullName.ToLowerInvariant(), t);
                    Types.TryAdd(JavaNameOf(t), t);
                }
                catch (Exception e) when (e is System.IO.IOException || e is TypeLoadException)
                {
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        private static bool _done;

        internal static void Reset() => _done = false;

        /// <summary>Calls the application's Resource.UpdateIdValues() once, so library Resource fields get the app's ids.</summary>
        public static void UpdateIdValues()
        {
            if (_done)
                return;
            foreach (var assembly in Android.Content.Res.ResourceTable.AppAssemblies())
            {
                var designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
                if (designer == null || !designer.IsApplication)
                    continue;
                var method = assembly.GetType(designer.FullName)?.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                if (method != null)
                {
                    method.Invoke(null, null);
                    _done = true;
                }
            }
        }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>
        /// An exception escaping a callback of the host (lifecycle, queued work, a user's action) goes to the
        /// raisers first, as it would on a device; unless one of them handles it, it is rethrown (the app crashes).
        /// </summary>
        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // A reflection-wrapped exception is unwrapped so raisers see the callback's own
                // exception, yet the rethrow below still throws the caught exception unchanged.
                var args = new RaiseThrowableEventArgs(e is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : e);
                UnhandledExceptionRaiser?.Invoke(null, args);
                if (!args.Handled)
                    throw;
            }
        }
    }
}
