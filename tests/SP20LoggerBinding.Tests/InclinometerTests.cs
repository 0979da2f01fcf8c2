/*
 * Checks that the binding's Inclinometer reaches Java under the class name and method signatures
 * the Java side declares. It constructs an instance with null arguments and calls three of its
 * methods. It then takes the invocations recorded on JniPeerMembers.InstanceMethods for this
 * instance's handle and compares their name and JNI signature, in order, with the constructor
 * first.
 */
using System.Linq;
using Android.Hardware;
using Com.Garviro.Trotter;
using Xunit;

namespace SP20LoggerBinding.Tests
{
    public class InclinometerTests
    {
        [Fact]
        public void CallsReachJavaWithTheNamesAndSignaturesTheJavaClassDeclares()
        {
            var inclinometer = new Inclinometer(null, null);
            inclinometer.OnSensorChanged(null);
            inclinometer.OnAccuracyChanged(null, SensorStatus.AccuracyHigh);
            inclinometer.Stop();

            Assert.Equal("com/garviro/trotter/Inclinometer", inclinometer.JniPeerMembers.JniPeerTypeName);
            // Filtering on Self leaves out calls made by any other instance.
            var calls = inclinometer.JniPeerMembers.InstanceMethods.Invocations
                .Where(call => call.Self == inclinometer.Handle)
                .Select(call => call.Name + call.Signature);
            Assert.Equal(new[]
            {
                "<init>(Landroid/content/Context;Lcom/garviro/trotter/InclinometerListener;)V",
                "onSensorChanged(Landroid/hardware/SensorEvent;)V",
                "onAccuracyChanged(Landroid/hardware/Sensor;I)V",
                "stop()V",
            }, calls);
        }
    }
}
