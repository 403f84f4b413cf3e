/*
 * Wraps a Java broadcast receiver class for managed code. A shared member cache resolves the Java
 * class and its method IDs by JNI name and signature, and the constructors either create the Java
 * object or adopt one that already exists. The two static A overloads pass their arguments to Java
 * static methods. OnReceive crosses the boundary in both directions: managed calls pack arguments
 * into a stack array of JNI values, with null references sent as a zero handle, and Java calls
 * arrive through n_OnReceive, which finds the managed peer and runs the virtual OnReceive so a
 * managed subclass override executes.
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
	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushServiceReceiver']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/PushServiceReceiver", DoNotGenerateAcw=true)]
	public class PushServiceReceiver : global::Android.Content.BroadcastReceiver {

		/// <summary>
		/// Caches the JNI class reference and method IDs for every call in this type. Keys such as
		/// "onReceive.(Landroid/content/Context;Landroid/content/Intent;)V" must match the Java
		/// method's name and descriptor exactly, or the lookup fails when the call is made.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/PushServiceReceiver", typeof (PushServiceReceiver));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// With ThresholdType, lets the runtime tell whether the object is exactly this type or a
		/// managed subclass, which decides virtual versus non-virtual Java dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this to wrap a Java instance that already exists; transfer says whether
		/// the wrapper takes over the given JNI reference.
		/// </summary>
		protected PushServiceReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushServiceReceiver']/constructor[@name='PushServiceReceiver' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PushServiceReceiver ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means the Java side already created the object and only its managed
			// peer is being built, so a second Java instance must not be created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Passing GetType() lets a managed subclass get an instance of its own Java
				// counterpart class instead of the base receiver. SetHandle takes ownership of the
				// returned local reference before FinishCreateInstance runs the Java no-argument
				// constructor.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		/// <summary>
		/// Forwards a context and a message object to the static Java method a. A null in either
		/// argument reaches Java as null.
		/// </summary>
		[Register ("a", "(Landroid/content/Context;Lcom/baidu/android/pushservice/message/PublicMsg;)V", "")]
		public unsafe static void A (global::Android.Content.Context context, global::Baidu.Android.PushService.Message.PublicMsg p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;Lcom/baidu/android/pushservice/message/PublicMsg;)V", __args);
			} finally {
			}
		}
		[Register ("a", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lcom/baidu/android/pushservice/message/PublicMsg;)V", "")]
		public unsafe static void A (global::Android.Content.Context context, string p1, string p2, global::Baidu.Android.PushService.Message.PublicMsg p3)
		{
			// The Java strings are created before the try, and the finally deletes both local
			// references whether or not the Java call throws, so repeated calls do not fill the
			// JNI local reference table.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue (native_p2);
				__args [3] = new JniArgumentValue (p3 == null ? IntPtr.Zero : p3.Handle);
				_members.StaticMethods.InvokeVoidMethod ("a.(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lcom/baidu/android/pushservice/message/PublicMsg;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
			}
		}
		/// <summary>
		/// Holds the lazily created delegate that the runtime registers as the native
		/// implementation of onReceive when a managed subclass overrides OnReceive. The Register
		/// attribute on OnReceive names the getter below.
		/// </summary>
		static Delegate cb_onReceive_Landroid_content_Context_Landroid_content_Intent_;
#pragma warning disable 0169
		static Delegate GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler ()
		{
			if (cb_onReceive_Landroid_content_Context_Landroid_content_Intent_ == null)
				cb_onReceive_Landroid_content_Context_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_OnReceive_Landroid_content_Context_Landroid_content_Intent_);
			return cb_onReceive_Landroid_content_Context_Landroid_content_Intent_;
		}

		static void n_OnReceive_Landroid_content_Context_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_context, IntPtr native_p1)
		{
			// DoNotTransfer is used because these references belong to the Java caller for the
			// length of the call, so the wrappers must not delete them.
			global::Baidu.Android.PushService.PushServiceReceiver __this = global::Java.Lang.Object.GetObject<global::Baidu.Android.PushService.PushServiceReceiver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p1, JniHandleOwnership.DoNotTransfer);
			// Virtual dispatch here sends the broadcast into the managed override, if one exists.
			__this.OnReceive (context, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushServiceReceiver']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler")]
		public unsafe override void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// When this object is a managed subclass, the call is made non-virtually on the
				// Java base class. That way a subclass override that calls base.OnReceive reaches
				// the Java implementation instead of looping back through n_OnReceive.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onReceive.(Landroid/content/Context;Landroid/content/Intent;)V", this, __args);
			} finally {
			}
		}
	}
}
