/*
 * Wraps the Java class com/garviro/trotter/Inclinometer so it can be used from C#. The constructor
 * creates the Java object from a Context and a listener. The public virtual methods forward calls
 * into Java by name and signature through _members. The static n_ methods take calls coming from
 * Java, find the managed peer and call the matching virtual method. The Get...Handler methods
 * build the delegates those calls use once and cache them in static fields.
 */
using System;
using Android.Content;
using Android.Hardware;
using Android.Runtime;
using Java.Interop;

namespace Com.Garviro.Trotter
{
    [Register("com/garviro/trotter/Inclinometer", DoNotGenerateAcw = true)]
    public class Inclinometer : Java.Lang.Object, ISensorEventListener
    {
        /// <summary>
        /// The shared JNI lookup table for the Java class. class_ref, ThresholdClass and
        /// ThresholdType all read from it.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers("com/garviro/trotter/Inclinometer", typeof(Inclinometer));

        /// <summary>
        /// These are null until their handler is first requested. After that the same delegate is
        /// reused for every call.
        /// </summary>
        static Delegate cb_onAccuracyChanged_Landroid_hardware_Sensor_I;
        static Delegate cb_onSensorChanged_Landroid_hardware_SensorEvent_;
        static Delegate cb_stop;

        internal static IntPtr class_ref
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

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

        /// <summary>
        /// Used when wrapping a Java object that already exists. The transfer value decides whether
        /// this wrapper takes over the passed reference.
        /// </summary>
        protected Inclinometer(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "(Landroid/content/Context;Lcom/garviro/trotter/InclinometerListener;)V", "")]
        public unsafe Inclinometer(Context p0, IInclinometerListener p1)
            : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string signature = "(Landroid/content/Context;Lcom/garviro/trotter/InclinometerListener;)V";

            // Returns early when a Java object is already attached, so no second Java instance is
            // created.
            if (Handle != IntPtr.Zero)
                return;

            // Two argument slots on the stack. A null argument becomes IntPtr.Zero, which Java
            // receives as null.
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            // The listener is cast to Java.Lang.Object to reach its handle. An implementation that
            // does not derive from Java.Lang.Object makes this cast throw InvalidCastException.
            args[1] = new JniArgumentValue(p1 == null ? IntPtr.Zero : ((Java.Lang.Object)p1).Handle);
            JniObjectReference instance = _members.InstanceMethods.StartCreateInstance(signature, GetType(), args);
            // The new reference is attached to this wrapper between the two creation steps, so the
            // Java object and the managed object are linked before creation finishes.
            SetHandle(instance.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance(signature, this, args);
            // Only raw handles went to JNI, so the arguments are kept from collection until the
            // calls above have returned.
            GC.KeepAlive(p0);
            GC.KeepAlive(p1);
        }

        static Delegate GetOnAccuracyChanged_Landroid_hardware_Sensor_IHandler()
        {
            if (cb_onAccuracyChanged_Landroid_hardware_Sensor_I == null)
                cb_onAccuracyChanged_Landroid_hardware_Sensor_I = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr, int>)n_OnAccuracyChanged_Landroid_hardware_Sensor_I);
            return cb_onAccuracyChanged_Landroid_hardware_Sensor_I;
        }

        /// <summary>
        /// Called from Java with the JNI environment, the Java this, the sensor handle and the
        /// accuracy as an int. It looks up the managed objects without taking ownership, casts the
        /// int to SensorStatus and calls the virtual method, so a subclass override receives the
        /// call.
        /// </summary>
        static void n_OnAccuracyChanged_Landroid_hardware_Sensor_I(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
        {
            Inclinometer __this = Java.Lang.Object.GetObject<Inclinometer>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            Sensor sensor = Java.Lang.Object.GetObject<Sensor>(native_p0, JniHandleOwnership.DoNotTransfer);
            SensorStatus accuracy = (SensorStatus)native_p1;
            __this.OnAccuracyChanged(sensor, accuracy);
        }

        [Register("onAccuracyChanged", "(Landroid/hardware/Sensor;I)V", "GetOnAccuracyChanged_Landroid_hardware_Sensor_IHandler")]
        public virtual unsafe void OnAccuracyChanged(Sensor p0, [GeneratedEnum] SensorStatus p1)
        {
            const string id = "onAccuracyChanged.(Landroid/hardware/Sensor;I)V";
            JniArgumentValue* args = stackalloc JniArgumentValue[2];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            args[1] = new JniArgumentValue((int)p1);
            // The id has the form "name.signature" and the call is dispatched virtually on the
            // Java object.
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, args);
            GC.KeepAlive(p0);
        }

        static Delegate GetOnSensorChanged_Landroid_hardware_SensorEvent_Handler()
        {
            if (cb_onSensorChanged_Landroid_hardware_SensorEvent_ == null)
                cb_onSensorChanged_Landroid_hardware_SensorEvent_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_OnSensorChanged_Landroid_hardware_SensorEvent_);
            return cb_onSensorChanged_Landroid_hardware_SensorEvent_;
        }

        /// <summary>
        /// Called from Java for each sensor event. It resolves the wrapper and the event, then
        /// passes them to the overridable OnSensorChanged.
        /// </summary>
        static void n_OnSensorChanged_Landroid_hardware_SensorEvent_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            Inclinometer __this = Java.Lang.Object.GetObject<Inclinometer>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            SensorEvent sensorEvent = Java.Lang.Object.GetObject<SensorEvent>(native_p0, JniHandleOwnership.DoNotTransfer);
            __this.OnSensorChanged(sensorEvent);
        }

        [Register("onSensorChanged", "(Landroid/hardware/SensorEvent;)V", "GetOnSensorChanged_Landroid_hardware_SensorEvent_Handler")]
        public virtual unsafe void OnSensorChanged(SensorEvent p0)
        {
            const string id = "onSensorChanged.(Landroid/hardware/SensorEvent;)V";
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, args);
            GC.KeepAlive(p0);
        }

        static Delegate GetStopHandler()
        {
            if (cb_stop == null)
                cb_stop = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_Stop);
            return cb_stop;
        }

        static void n_Stop(IntPtr jnienv, IntPtr native__this)
        {
            Inclinometer __this = Java.Lang.Object.GetObject<Inclinometer>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.Stop();
        }

        [Register("stop", "()V", "GetStopHandler")]
        public virtual unsafe void Stop()
        {
            const string id = "stop.()V";
            // stop takes no arguments, so null is passed in place of an argument array.
            _members.InstanceMethods.InvokeVirtualVoidMethod(id, this, null);
        }
    }
}
