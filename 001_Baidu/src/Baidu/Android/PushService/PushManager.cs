using System;
using Android.Runtime;
using Java.Interop;

namespace Baidu.Android.PushService {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushManager']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/PushManager", DoNotGenerateAcw=true)]
	public class PushManager : global::Java.Lang.Object {

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/PushManager", typeof (PushManager));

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

		protected PushManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushManager']/method[@name='startWork' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register ("startWork", "(Landroid/content/Context;ILjava/lang/String;)V", "")]
		public static unsafe void StartWork (global::Android.Content.Context context, int p1, string p2)
		{
			// Creates a JNI local reference for the string; the finally block deletes it even if
			// the call throws.
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				// Slot order must match the descriptor: Context, then int, then String.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null context is passed as a null Java reference rather than dereferenced.
				__args [0] = new JniArgumentValue (context == null ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (native_p2);
				// The name and descriptor must match the Java method exactly, or the lookup fails
				// when the call is made.
				_members.StaticMethods.InvokeVoidMethod ("startWork.(Landroid/content/Context;ILjava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p2);
			}
		}
	}
}
