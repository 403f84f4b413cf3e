// Stand-in for Mono.Android's Java bridge (Java.Interop, Android.Runtime, Java.Lang, Java.IO): calls into Java run the Java side's stand-ins (*.jar.dll beside the app), or do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Android.Runtime;
using Java.Interop;

namespace Java.Interop
{
    public interface IJavaPeerable { }

    public struct JniObjectReference
    {
        internal JniObjectReference(IntPtr handle) { Handle = handle; }

        public IntPtr Handle { get; }
    }

    public struct JniArgumentValue
    {
        internal readonly long value;
        public JniArgumentValue(IntPtr value) { this.value = (long)value; }
        public JniArgumentValue(int value) { this.value = value; }
        public JniArgumentValue(long value) { this.value = value; }
        public JniArgumentValue(bool value) { this.value = value ? 1 : 0; }
    }

    public sealed class JniType
    {
        public JniObjectReference PeerReference { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }
        public JniType JniPeerType { get; } = new JniType();
        public Type ManagedPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }

        public sealed class JniInstanceMethods
        {
            readonly JniPeerMembers members;

            internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

            /// <summary>
            /// Hands out a new counter handle instead of creating a Java object, and
            /// FinishCreateInstance does nothing, where Java.Interop runs the Java constructor.
            /// </summary>
            public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => new JniObjectReference(JavaVM.NewHandle());
            public unsafe void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }
            public unsafe void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => JavaVM.Invoke(members.JniPeerTypeName, encodedMember, self, parameters);
        }

        public sealed class JniStaticMethods
        {
            readonly JniPeerMembers members;

            internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

            public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => JavaVM.Invoke(members.JniPeerTypeName, encodedMember, null, parameters);
            /// <summary>
            /// These three return null, false or zero without calling anything, unlike
            /// Java.Interop, which returns the Java method's result.
            /// </summary>
            public unsafe JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => default;
            public unsafe bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => false;
            public unsafe long InvokeInt64Method(string encodedMember, JniArgumentValue* parameters) => 0;
        }
    }

    /// <summary>The Java side: classes of the *.jar.dll assemblies (namespace = Java package), their methods static, an instance method taking the object first.</summary>
    public static class JavaVM
    {
        static readonly Dictionary<IntPtr, WeakReference<Java.Lang.Object>> objects = new Dictionary<IntPtr, WeakReference<Java.Lang.Object>>();
        static readonly Lazy<Assembly[]> classpath = new Lazy<Assembly[]>(() => Directory.GetFiles(AppContext.BaseDirectory, "*.jar.dll")
            .Select(f => Assembly.Load(Path.GetFileNameWithoutExtension(f))).ToArray());
        static long lastHandle;

        internal static IntPtr NewHandle() => new IntPtr(System.Threading.Interlocked.Increment(ref lastHandle));

        internal static void Bind(IntPtr handle, Java.Lang.Object peer)
        {
            lock (objects) objects[handle] = new WeakReference<Java.Lang.Object>(peer);
        }

        static Java.Lang.Object Peer(IntPtr handle)
        {
            lock (objects) return objects.TryGetValue(handle, out var peer) && peer.TryGetTarget(out var target) ? target : null;
        }

        internal static unsafe void Invoke(string jniType, string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            var name = encodedMember.Substring(0, encodedMember.IndexOf('.'));
            var signature = encodedMember.Substring(name.Length + 1);
            var javaClass = classpath.Value.Select(a => a.GetType(jniType.Replace('/', '.'))).FirstOrDefault(t => t != null);
            // An unknown class makes the call do nothing, whereas a JNI call to a missing class
            // throws.
            if (javaClass == null)
                return;
            var args = new List<object>();
            if (self != null)
                args.Add(self);
            var types = ParameterTypes(signature);
            for (int i = 0; i < types.Count; i++)
                args.Add(types[i] == "I" ? (int)parameters[i].value : types[i] == "Z" ? parameters[i].value != 0 : types[i] == "J" ? parameters[i].value
                    : types[i] == "Ljava/lang/String;" ? JNIEnv.GetString((IntPtr)parameters[i].value, JniHandleOwnership.DoNotTransfer)
                    : Peer((IntPtr)parameters[i].value));
            var method = javaClass.GetMethods(BindingFlags.Public | BindingFlags.Static).First(m => m.Name == name && m.GetParameters().Length == args.Count);
            method.Invoke(null, args.ToArray());
        }

        /// <summary>Java calling a method of a Java object: runs the managed method registered for it (an override runs in its stead).</summary>
        public static void CallVoidMethod(Java.Lang.Object self, string name, string signature, params object[] args)
        {
            var method = self.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .First(m => m.GetCustomAttribute<RegisterAttribute>() is RegisterAttribute r && r.Name == name && r.Signature == signature);
            method.Invoke(self, args);
        }

        static List<string> ParameterTypes(string signature)
        {
            var types = new List<string>();
            for (int i = 1; signature[i] != ')';)
            {
                int start = i;
                while (signature[i] == '[')
                    i++;
                i = signature[i] == 'L' ? signature.IndexOf(';', i) + 1 : i + 1;
                types.Add(signature.Substring(start, i - start));
            }
            return types;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) : this(name) { Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNIEnv
    {
        /// <summary>
        /// Copies the text to unmanaged UTF-16 memory that DeleteLocalRef frees, instead of making
        /// a Java string reference.
        /// </summary>
        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(text);

        public static void DeleteLocalRef(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                Marshal.FreeHGlobal(handle);
        }

        public static string GetString(IntPtr handle, JniHandleOwnership transfer)
        {
            var text = handle == IntPtr.Zero ? null : Marshal.PtrToStringUni(handle);
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteLocalRef(handle);
            return text;
        }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate unchanged, whereas Xamarin.Android wraps it so that managed
        /// exceptions are passed on to Java.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class TypeManager
    {
        static readonly Dictionary<string, Converter<string, Type>> lookups = new Dictionary<string, Converter<string, Type>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookup)
        {
            for (int i = 0; i < packages.Length; i++)
                lookups[packages[i]] = lookup[i];
        }

        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var mapping in mappings)
                if (mapping.StartsWith(javaType + ":", StringComparison.Ordinal))
                    return mapping.Substring(javaType.Length + 1);
            return null;
        }
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Does nothing, unlike Xamarin.Android, which updates the app's resource id fields.
        /// </summary>
        public static void UpdateIdValues() { }
    }
}

namespace Java.Lang
{
    public class Object : IJavaPeerable, IDisposable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr handle;

        public Object() { }

        protected Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero)
                    SetHandle(JavaVM.NewHandle(), JniHandleOwnership.TransferLocalRef);
                return handle;
            }
        }

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual Type ThresholdType => typeof(Object);

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            if (value != IntPtr.Zero)
                JavaVM.Bind(value, this);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class => GetObject<T>(handle, transfer);

        /// <summary>
        /// Always null here, unlike Xamarin.Android, which returns the managed peer for the handle.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class => null;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases nothing, where Xamarin.Android frees the Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// These exception classes, and IOException below, derive from System.Exception directly, so
    /// unlike Xamarin.Android they are not Java.Lang.Throwable and a catch of Throwable misses
    /// them.
    /// </summary>
    public class RuntimeException : System.Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : System.Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : System.Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class IOException : System.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }

        public string Path { get; }

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }
    }
}
