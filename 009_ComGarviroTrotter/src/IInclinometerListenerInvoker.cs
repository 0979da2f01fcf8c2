/*
 * Bridges the InclinometerListener Java interface and C# in both directions. Calls from C# to a
 * wrapped Java listener go through the public methods, which invoke the Java method by its JNI
 * name and signature through _members. Calls from Java land in the static n_ methods, which look
 * up the C# object behind the Java handle and call the matching method on it. The Get…Handler
 * methods build each of those delegates on first request and cache it in a static field.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Garviro.Trotter
{
    /// <summary>
    /// Wraps a Java object that implements InclinometerListener, and holds the handlers named by
    /// IInclinometerListener's Register attributes, through which Java calls reach a C# listener.
    /// </summary>
    [Register("com/garviro/trotter/InclinometerListener", DoNotGenerateAcw = true)]
    internal class IInclinometerListenerInvoker : Java.Lang.Object, IInclinometerListener
    {
        /// <summary>
        /// Keyed by the Java interface name and shared by every instance, so JniPeerMembers,
        /// ThresholdClass and ThresholdType all answer from it.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers("com/garviro/trotter/InclinometerListener", typeof(IInclinometerListenerInvoker));

        static Delegate cb_onLevelled;
        static Delegate cb_onOutOfLevel;
        static Delegate cb_onValues_arrayF;

        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        public IInclinometerListenerInvoker(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Built on first request and reused afterwards. The cast fixes the delegate's shape to
        /// (environment, this).
        /// </summary>
        static Delegate GetOnLevelledHandler()
        {
            if (cb_onLevelled == null)
                cb_onLevelled = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_OnLevelled);
            return cb_onLevelled;
        }

        static void n_OnLevelled(IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer leaves ownership of the incoming handle with the caller; this line
            // only resolves the C# peer.
            IInclinometerListener __this = Java.Lang.Object.GetObject<IInclinometerListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnLevelled();
        }

        public unsafe void OnLevelled()
        {
            // The id is the method name, a dot, then the JNI signature: no arguments and a void
            // return.
            const string id = "onLevelled.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, null);
        }

        static Delegate GetOnOutOfLevelHandler()
        {
            if (cb_onOutOfLevel == null)
                cb_onOutOfLevel = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_OnOutOfLevel);
            return cb_onOutOfLevel;
        }

        static void n_OnOutOfLevel(IntPtr jnienv, IntPtr native__this)
        {
            IInclinometerListener __this = Java.Lang.Object.GetObject<IInclinometerListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnOutOfLevel();
        }

        public unsafe void OnOutOfLevel()
        {
            const string id = "onOutOfLevel.()V";
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, null);
        }

        static Delegate GetOnValues_arrayFHandler()
        {
            if (cb_onValues_arrayF == null)
                cb_onValues_arrayF = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_OnValues_arrayF);
            return cb_onValues_arrayF;
        }

        static void n_OnValues_arrayF(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            IInclinometerListener __this = Java.Lang.Object.GetObject<IInclinometerListener>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // JNIEnv.GetArray turns the Java float[] handle into a C# float[], leaving the handle
            // itself owned by Java.
            float[] values = (float[])JNIEnv.GetArray(native_p0, JniHandleOwnership.DoNotTransfer, typeof(float));
            __this.OnValues(values);
        }

        public unsafe void OnValues(float[] p0)
        {
            // [F in the signature marks a single float-array argument.
            const string id = "onValues.([F)V";
            // The values travel as a new Java float array, released after the call.
            IntPtr native_p0 = JNIEnv.NewArray(p0);
            // One argument slot on the stack, holding the new array's handle.
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(native_p0);
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, args);
            JNIEnv.DeleteLocalRef(native_p0);
        }
    }
}
