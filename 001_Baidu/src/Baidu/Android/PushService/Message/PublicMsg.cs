using System;
using Android.Runtime;
using Java.Interop;

namespace Baidu.Android.PushService.Message {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice.message']/class[@name='PublicMsg']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/message/PublicMsg", DoNotGenerateAcw=true)]
	public class PublicMsg : global::Java.Lang.Object {

		/// <summary>
		/// Binds this wrapper to the named Java class; the class handle, threshold class and
		/// threshold type below all come from this one object.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/message/PublicMsg", typeof (PublicMsg));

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

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; transfer says whether the wrapper
		/// takes ownership of the reference.
		/// </summary>
		protected PublicMsg (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
