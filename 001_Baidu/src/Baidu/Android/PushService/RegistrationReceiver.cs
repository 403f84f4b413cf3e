/*
 * Binds a Java broadcast receiver so managed code can create it, wrap an existing instance, or
 * subclass it. A shared member cache supplies the Java class and method IDs. Managed calls to
 * OnReceive forward the context and intent to Java, and Java deliveries come back through
 * n_OnReceive into the managed OnReceive, where a subclass override can handle them.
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
	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='RegistrationReceiver']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/RegistrationReceiver", DoNotGenerateAcw=true)]
	public class RegistrationReceiver : global::Android.Content.BroadcastReceiver {

		/// <summary>
		/// Resolves the Java class and caches method IDs looked up by name and descriptor; every
		/// member of this wrapper reads it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/RegistrationReceiver", typeof (RegistrationReceiver));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The runtime compares this with the object's actual type to decide between virtual and
		/// non-virtual calls.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected RegistrationReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='RegistrationReceiver']/constructor[@name='RegistrationReceiver' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe RegistrationReceiver ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When the runtime has already attached a Java object, the constructor must not create
			// another one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Creates the Java object of the runtime type's Java class, takes ownership of its
				// local reference, and then runs the no-argument constructor.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		/// <summary>
		/// Created on first request and reused afterwards. The runtime asks for it through the
		/// getter named in OnReceive's Register attribute when it links a managed override to Java.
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
			// Each handle is wrapped without taking ownership, because the Java caller still owns
			// these references.
			global::Baidu.Android.PushService.RegistrationReceiver __this = global::Java.Lang.Object.GetObject<global::Baidu.Android.PushService.RegistrationReceiver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceive (context, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='RegistrationReceiver']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler")]
		public unsafe override void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent p1)
		{
			// A null context or intent is sent as a zero handle, which Java sees as null.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// For managed subclasses the call is made non-virtually on the Java base, so
				// base.OnReceive inside an override does not recurse.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onReceive.(Landroid/content/Context;Landroid/content/Intent;)V", this, __args);
			} finally {
			}
		}
	}
}
