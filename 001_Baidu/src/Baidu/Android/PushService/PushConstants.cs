/*
 * Exposes a Java class's public constants to managed code and binds its no-argument constructor
 * and one static method. Each constant's Register attribute names the Java field it mirrors. C#
 * const values are copied into calling code when it is compiled, so these strings and ints are not
 * read from Java at run time. The constructor and method A both go through the shared _members
 * table, which ties this managed type to its JNI class for instance creation, static calls and the
 * base object's class lookups.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Baidu.Android.PushService {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']"
	[global::Android.Runtime.Register ("com/baidu/android/pushservice/PushConstants", DoNotGenerateAcw=true)]
	public sealed class PushConstants : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='ACTION_MESSAGE']"
		[Register ("ACTION_MESSAGE")]
		public const string ActionMessage = "com.baidu.android.pushservice.action.MESSAGE";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='ACTION_METHOD']"
		[Register ("ACTION_METHOD")]
		public const string ActionMethod = "com.baidu.android.pushservice.action.METHOD";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='ACTION_RECEIVE']"
		[Register ("ACTION_RECEIVE")]
		public const string ActionReceive = "com.baidu.android.pushservice.action.RECEIVE";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='ERROR_SUCCESS']"
		[Register ("ERROR_SUCCESS")]
		public const int ErrorSuccess = 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='EXTRA_APP']"
		[Register ("EXTRA_APP")]
		public const string ExtraApp = "app";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='EXTRA_CONTENT']"
		[Register ("EXTRA_CONTENT")]
		public const string ExtraContent = "content";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='EXTRA_ERROR_CODE']"
		[Register ("EXTRA_ERROR_CODE")]
		public const string ExtraErrorCode = "error_msg";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='EXTRA_METHOD']"
		[Register ("EXTRA_METHOD")]
		public const string ExtraMethod = "method";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='EXTRA_PUSH_MESSAGE']"
		[Register ("EXTRA_PUSH_MESSAGE")]
		public const string ExtraPushMessage = "message";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='LOGIN_TYPE_API_KEY']"
		[Register ("LOGIN_TYPE_API_KEY")]
		public const int LoginTypeApiKey = 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='METHOD_BIND']"
		[Register ("METHOD_BIND")]
		public const string MethodBind = "method_bind";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='PACKAGE_NAME']"
		[Register ("PACKAGE_NAME")]
		public const string PackageName = "pkg_name";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='SWITCH_SYNC_TYPE_BY_USER']"
		[Register ("SWITCH_SYNC_TYPE_BY_USER")]
		public const int SwitchSyncTypeByUser = 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='SWITCH_SYNC_TYPE_INSTALL']"
		[Register ("SWITCH_SYNC_TYPE_INSTALL")]
		public const int SwitchSyncTypeInstall = 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/field[@name='SWITCH_SYNC_TYPE_UPDATE']"
		[Register ("SWITCH_SYNC_TYPE_UPDATE")]
		public const int SwitchSyncTypeUpdate = 2;
		/// <summary>
		/// JNI class handle taken from _members, hiding the base class's own class_ref so code
		/// using this type resolves to this Java class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Object this type's member table, so instance and static invocations
		/// resolve against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The Java class the base Object reports for instances of this type, read from the same
		/// peer type as class_ref.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type paired with ThresholdClass, taken from _members so both describe the
		/// same binding.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes over the given
		/// JNI reference or leaves it with the caller.
		/// </summary>
		internal PushConstants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/constructor[@name='PushConstants' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe PushConstants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call passes no Java reference, so Handle is normally zero here; if a Java
			// object is already bound to this peer, return without creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Allocates the Java object for the "()V" constructor; the class is sealed, so
				// GetType() here is always PushConstants.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				// Binds the new object's local reference to this wrapper before
				// FinishCreateInstance runs, and TransferLocalRef hands that reference's ownership
				// to the wrapper.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java "()V" constructor on the object that StartCreateInstance
				// allocated; this must follow that call and the SetHandle step.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.baidu.android.pushservice']/class[@name='PushConstants']/method[@name='a' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("a", "(I)Ljava/lang/String;", "")]
		public static unsafe string A (int p0)
		{
			try {
				// One JNI argument slot on the stack holds the single int; it is only used during
				// this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// The key joins the Java method name and its JNI signature: one int in, a
				// java.lang.String back.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("a.(I)Ljava/lang/String;", __args);
				// Converts the returned Java string into a managed string, and TransferLocalRef
				// lets the conversion own and release the local reference from the call.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Built from the JNI class name and the managed type; class_ref, the threshold properties,
		/// the constructor and A all read from this one static instance.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/baidu/android/pushservice/PushConstants", typeof (PushConstants));
	}
}
