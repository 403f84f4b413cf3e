/*
 * Provides the managed binding of a Java broadcast receiver with the usual peer plumbing. A shared
 * cache resolves the Java class and method IDs, and the constructors either create a Java instance
 * or adopt one made on the Java side. OnReceive forwards context and intent to Java, and Java
 * deliveries enter through n_OnReceive, which finds the managed peer and dispatches to any managed
 * override.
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
	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='SDcardRemovedReceiver']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/SDcardRemovedReceiver", DoNotGenerateAcw=true)]
	public class SDcardRemovedReceiver : global::Android.Content.BroadcastReceiver {

		/// <summary>
		/// Every member of this wrapper shares this cache. The class name string must match the
		/// Java class exactly, or the type cannot be resolved.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/SDcardRemovedReceiver", typeof (SDcardRemovedReceiver));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, separates this exact type from managed subclasses so the
		/// runtime can choose the dispatch mode.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected SDcardRemovedReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='SDcardRemovedReceiver']/constructor[@name='SDcardRemovedReceiver' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe SDcardRemovedReceiver ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the Java side constructed the object first; returning
			// here avoids creating a duplicate Java instance.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// GetType() selects the Java class of the runtime type. SetHandle stores the
				// reference before FinishCreateInstance invokes the Java constructor on it.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		/// <summary>
		/// Caches the wrapped callback after the first request, so every registration for a managed
		/// override reuses one delegate.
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
			// The references are borrowed from the Java caller, so DoNotTransfer keeps the
			// wrappers from deleting them.
			global::Baidu.Android.PushService.SDcardRemovedReceiver __this = global::Java.Lang.Object.GetObject<global::Baidu.Android.PushService.SDcardRemovedReceiver> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Context context = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_context, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnReceive (context, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='SDcardRemovedReceiver']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "GetOnReceive_Landroid_content_Context_Landroid_content_Intent_Handler")]
		public unsafe override void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent p1)
		{
			// Arguments live in a stack array that is valid only during this call; null references
			// are sent as a zero handle.
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// The non-virtual path used for subclasses lets an override call base.OnReceive
				// without re-entering itself through Java.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onReceive.(Landroid/content/Context;Landroid/content/Intent;)V", this, __args);
			} finally {
			}
		}
	}
}
