/*
 * Declares the managed view of the Java InclinometerListener callback interface, binding each of
 * its three void methods to its JNI name and signature so Java can call them on an implementing
 * object.
 */
using System;
using Android.Runtime;

namespace Com.Garviro.Trotter
{
    [Register("com/garviro/trotter/InclinometerListener", "", "Com.Garviro.Trotter.IInclinometerListenerInvoker")]
    public interface IInclinometerListener : IJavaObject, IDisposable
    {
        [Register("onLevelled", "()V", "GetOnLevelledHandler:Com.Garviro.Trotter.IInclinometerListenerInvoker, SP20LoggerBinding")]
        void OnLevelled();

        [Register("onOutOfLevel", "()V", "GetOnOutOfLevelHandler:Com.Garviro.Trotter.IInclinometerListenerInvoker, SP20LoggerBinding")]
        void OnOutOfLevel();

        /// <summary>
        /// The ([F)V signature means OnValues takes one Java float array and returns nothing.
        /// </summary>
        [Register("onValues", "([F)V", "GetOnValues_arrayFHandler:Com.Garviro.Trotter.IInclinometerListenerInvoker, SP20LoggerBinding")]
        void OnValues(float[] p0);
    }
}
