/*
 * Exposes the static methods of a Java settings class to managed code, each through the same
 * pattern. Arguments are packed into a stack-allocated JNI value array, the cached method ID is
 * found by name and descriptor, and the matching typed invoke call is made. A null context is sent
 * as a zero handle. Managed strings become Java local references that are deleted afterwards, and
 * Java strings are turned back into managed strings. Instance creation is the same create-or-adopt
 * sequence used by the receiver classes, although every shown method here is static.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Content.Res;
using Java.Interop;
using Java.Lang;

namespace Baidu.Android.PushService {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushSettings']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/PushSettings", DoNotGenerateAcw=true)]
	public class PushSettings : global::Java.Lang.Object {

		/// <summary>
		/// Keys for the static calls below combine the Java method name with its descriptor. This
		/// is how the several overloads named a are told apart: for example,
		/// "a.(Landroid/content/Context;I)V" and "a.(Landroid/content/Context;J)V" resolve to
		/// different Java methods.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/PushSettings", typeof (PushSettings));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Marks this exact type as the one whose calls use normal virtual dispatch; for managed
		/// subclasses the runtime falls back to non-virtual calls on this class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Lets the runtime wrap an existing Java instance without calling a Java constructor.
		/// </summary>
		protected PushSettings (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushSettings']/constructor[@name='PushSettings' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PushSettings ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when the runtime has already attached a Java object, as happens when
			// Java code constructs the instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The Java class is taken from GetType(), so a subclass creates its own Java
				// counterpart. The handle is stored before the constructor is invoked so
				// FinishCreateInstance can call it on this peer.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		/// <summary>
		/// Returns a Java string result converted to a managed string.
		/// </summary>
		[Register ("a", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public unsafe static string A (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("a.(Landroid/content/Context;)Ljava/lang/String;", __args);
				// TransferLocalRef makes GetString delete the returned local reference after
				// copying it. A null Java result has a zero handle and comes back as null.
				return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		[Register ("a", "(Landroid/content/Context;I)V", "")]
		public unsafe static void A (global::Android.Content.Context context, int p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;I)V", __args);
			} finally {
			}
		}
		/// <summary>
		/// Protected, so only subclasses of this wrapper can call it. The string goes to Java as a
		/// local reference.
		/// </summary>
		[Register ("a", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		protected unsafe static void A (global::Android.Content.Context context, string p1)
		{
			// NewString turns a null managed string into a zero handle, so Java receives null. The
			// finally releases the reference even if the Java call throws.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (native_p1);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}
		/// <summary>
		/// Takes two strings, so two local references are created before the try and both are freed
		/// in the finally.
		/// </summary>
		[Register ("a", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
		protected unsafe static void A (global::Android.Content.Context context, string p1, string p2)
		{
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
			}
		}
		/// <summary>
		/// J is the Java 64-bit long, so the full C# long value crosses the boundary unchanged.
		/// </summary>
		[Register ("a", "(Landroid/content/Context;J)V", "")]
		public unsafe static void A (global::Android.Content.Context context, long p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;J)V", __args);
			} finally {
			}
		}
		/// <summary>
		/// Has the same context-to-string shape as A(Context), but resolves a different Java
		/// method, b.
		/// </summary>
		[Register ("b", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public unsafe static string B (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("b.(Landroid/content/Context;)Ljava/lang/String;", __args);
				// The returned local reference is released during conversion, so no cleanup is
				// needed in the finally.
				return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		/// <summary>
		/// Takes a 64-bit value, like the long overload of A, but calls the Java method b.
		/// </summary>
		[Register ("b", "(Landroid/content/Context;J)V", "")]
		public unsafe static void B (global::Android.Content.Context context, long p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod ("b.(Landroid/content/Context;J)V", __args);
			} finally {
			}
		}
		/// <summary>
		/// Returns a managed string from the Java method c.
		/// </summary>
		[Register ("c", "(Landroid/content/Context;)Ljava/lang/String;", "")]
		public unsafe static string C (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("c.(Landroid/content/Context;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		/// <summary>
		/// InvokeBooleanMethod converts the Java Z result straight to a C# bool, with no reference
		/// to release.
		/// </summary>
		[Register ("d", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool D (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("d.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		/// <summary>
		/// The J return comes back through InvokeInt64Method as a 64-bit C# long.
		/// </summary>
		[Register ("e", "(Landroid/content/Context;)J", "")]
		public unsafe static long E (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeInt64Method ("e.(Landroid/content/Context;)J", __args);
			} finally {
			}
		}

#pragma warning disable 0109
		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushSettings']/method[@name='enableDebugMode' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='boolean']]"
		[Register ("enableDebugMode", "(Landroid/content/Context;Z)V", "")]
		public unsafe static void EnableDebugMode (global::Android.Content.Context context, bool p1)
		{
			// The bool parameter is sent as a Java boolean under the Z descriptor. Only the
			// context handle and that flag cross the boundary.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1);
				_members.StaticMethods.InvokeVoidMethod ("enableDebugMode.(Landroid/content/Context;Z)V", __args);
			} finally {
			}
		}
#pragma warning restore 0109
		/// <summary>
		/// Reads a 64-bit result, like E, but from the Java method f.
		/// </summary>
		[Register ("f", "(Landroid/content/Context;)J", "")]
		public unsafe static long F (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeInt64Method ("f.(Landroid/content/Context;)J", __args);
			} finally {
			}
		}
		/// <summary>
		/// This method and the next four share one shape: a context in and a Java boolean out. Only
		/// the method name in the lookup key differs.
		/// </summary>
		[Register ("g", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool G (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("g.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		[Register ("h", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool H (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("h.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		/// <summary>
		/// A mistyped letter in these keys would resolve the wrong method or fail the lookup, since
		/// every call takes the same single context argument.
		/// </summary>
		[Register ("i", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool I (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("i.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		[Register ("j", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool J (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("j.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		[Register ("k", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool K (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("k.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
		/// <summary>
		/// Last of the context-to-boolean wrappers; as in the others, a null context reaches Java
		/// as null.
		/// </summary>
		[Register ("l", "(Landroid/content/Context;)Z", "")]
		public unsafe static bool L (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				return _members.StaticMethods.InvokeBooleanMethod ("l.(Landroid/content/Context;)Z", __args);
			} finally {
			}
		}
	}
}
