// Stand-in for Mono.Android's Android.Hardware.ISensorEventListener: receives sensor readings and accuracy changes.
using Android.Runtime;

namespace Android.Hardware
{
    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);

        void OnSensorChanged(SensorEvent e);
    }
}
