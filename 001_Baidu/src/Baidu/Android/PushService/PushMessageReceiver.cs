using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Baidu.Android.PushService {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushMessageReceiver']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/PushMessageReceiver", DoNotGenerateAcw=true)]
	public abstract class PushMessageReceiver : global::Android.Content.BroadcastReceiver {

		/// <summary>
		/// Binds this abstract receiver to its Java base class; every member below resolves through
		/// this object.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/PushMessageReceiver", typeof (PushMessageReceiver));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected PushMessageReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushMessageReceiver']/constructor[@name='PushMessageReceiver' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PushMessageReceiver ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java side already created the object and is wrapping it
			// here, so no second Java instance may be made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Uses the runtime type, so a subclass gets a Java peer of its own class; the
				// local reference is then owned by this wrapper.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs only after the handle is set, so the new Java object is already tied to
				// this wrapper.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushMessageReceiver']/method[@name='onReceive' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.content.Intent']]"
		[Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "")]
		public unsafe override void OnReceive (global::Android.Content.Context context, global::Android.Content.Intent p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1 == null ? IntPtr.Zero : p1.Handle);
				// A virtual call, so an override of onReceive in a Java subclass runs; a null
				// context or intent goes across as a null reference.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onReceive.(Landroid/content/Context;Landroid/content/Intent;)V", this, __args);
			} finally {
			}
		}

		/// <summary>
		/// Subclasses must implement every callback below. Each Register descriptor ties a method
		/// to its Java counterpart, so a parameter change must keep the descriptor in step.
		/// </summary>
		[Register ("onBind", "(Landroid/content/Context;ILjava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public abstract void OnBind (global::Android.Content.Context context, int errorCode, string appid, string userId, string channelId, string requestId);

		[Register ("onUnbind", "(Landroid/content/Context;ILjava/lang/String;)V", "")]
		public abstract void OnUnbind (global::Android.Content.Context context, int errorCode, string requestId);

		/// <summary>
		/// The Java lists arrive as IList&lt;string&gt;; successTags and failTags are separate
		/// lists of the same request.
		/// </summary>
		[Register ("onSetTags", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "")]
		public abstract void OnSetTags (global::Android.Content.Context context, int errorCode, IList<string> successTags, IList<string> failTags, string requestId);

		[Register ("onDelTags", "(Landroid/content/Context;ILjava/util/List;Ljava/util/List;Ljava/lang/String;)V", "")]
		public abstract void OnDelTags (global::Android.Content.Context context, int errorCode, IList<string> successTags, IList<string> failTags, string requestId);

		[Register ("onListTags", "(Landroid/content/Context;ILjava/util/List;Ljava/lang/String;)V", "")]
		public abstract void OnListTags (global::Android.Content.Context context, int errorCode, IList<string> tags, string requestId);

		[Register ("onMessage", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public abstract void OnMessage (global::Android.Content.Context context, string message, string customContentString);

		[Register ("onNotificationArrived", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public abstract void OnNotificationArrived (global::Android.Content.Context context, string title, string description, string customContentString);

		[Register ("onNotificationClicked", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
		public abstract void OnNotificationClicked (global::Android.Content.Context context, string title, string description, string customContentString);
	}
}
