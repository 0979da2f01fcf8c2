/*
 * Checks that Java-side callbacks reach a C# implementation of IInclinometerListener. For each
 * interface method, Handler reads the connector string from the method's Register attribute, then
 * calls the static non-public getter it names to obtain the native handler delegate. The test
 * invokes those delegates with a zero JNI environment pointer and the listener's handle, and
 * compares the calls Listener recorded, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Com.Garviro.Trotter;
using Xunit;

namespace SP20LoggerBinding.Tests
{
    public class InclinometerListenerTests
    {
        /// <summary>
        /// Records each callback as a line of text, so the order and arguments of calls can be
        /// compared.
        /// </summary>
        class Listener : Java.Lang.Object, IInclinometerListener
        {
            public readonly List<string> Calls = new List<string>();

            public void OnLevelled() => Calls.Add("levelled");

            public void OnOutOfLevel() => Calls.Add("out of level");

            /// <summary>
            /// string.Join writes the floats in their default form, so {2, −1} becomes "values 2
            /// -1".
            /// </summary>
            public void OnValues(float[] p0) => Calls.Add("values " + string.Join(" ", p0));
        }

        /// <summary>
        /// The handler each Register attribute names ("getter:type, assembly"), as the runtime
        /// finds it when it registers a C# listener's Java methods.
        /// </summary>
        static Delegate Handler(string method)
        {
            // The third constructor argument of the Register attribute is the connector string.
            string connector = (string)typeof(IInclinometerListener).GetMethod(method).GetCustomAttributesData()
                .Single(data => data.AttributeType == typeof(RegisterAttribute)).ConstructorArguments[2].Value;
            // Split at the first colon only: the part before it is the getter's name, and the rest
            // is the type name. Type.GetType resolves that name, and true makes it throw when the
            // name cannot be resolved.
            string[] parts = connector.Split(new[] { ':' }, 2);
            MethodInfo getter = Type.GetType(parts[1], true).GetMethod(parts[0], BindingFlags.Static | BindingFlags.NonPublic);
            return (Delegate)getter.Invoke(null, null);
        }

        [Fact]
        public void JavaCallsReachTheCSharpListenerThroughTheInvokersHandlers()
        {
            var listener = new Listener();
            // A Java float array, passed to the OnValues handler as its third argument.
            IntPtr values = JNIEnv.NewArray(new[] { 2f, -1f });

            // Each handler takes the environment pointer first and the Java object's handle
            // second, through which it reaches this listener.
            Handler("OnLevelled").DynamicInvoke(IntPtr.Zero, listener.Handle);
            Handler("OnOutOfLevel").DynamicInvoke(IntPtr.Zero, listener.Handle);
            Handler("OnValues").DynamicInvoke(IntPtr.Zero, listener.Handle, values);

            Assert.Equal(new[] { "levelled", "out of level", "values 2 -1" }, listener.Calls);
        }
    }
}
