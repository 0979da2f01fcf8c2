// Stand-in for the receiver driver framework's core contracts (Brimeto.Ssi): drivers, sensors,
// observations, the app's ISV details. No driver or sensor is written behind them.
using System;
using Brimeto.Ssi.Connection;

namespace Brimeto.Ssi
{
    public interface IDriver
    {
        IDriverInformation Information { get; }
        ISensor CreateSensor();
    }

    public interface ISensor : IDisposable
    {
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        event EventHandler<SensorErrorEventArgs> ErrorOccurred;
        ConnectionState ConnectionState { get; }
        IConnectionParameter CreateConnectionParameter(ConnectionParameterType type);
        IAsyncResult BeginConnect(ConnectionSettings settings, AsyncCallback callback);
        void EndConnect(IAsyncResult result);
        IAsyncResult BeginDisconnect(AsyncCallback callback);
        void EndDisconnect(IAsyncResult result);
        bool IsSupported<T>();
        T GetInterface<T>();
    }

    public class SensorErrorEventArgs : EventArgs
    {
        public SensorErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public enum DriverExceptionType
    {
        DriverNotFound
    }

    public class DriverException : Exception
    {
        public DriverException(string message, DriverExceptionType type)
            : base(message)
        {
            Type = type;
        }

        public DriverExceptionType Type { get; private set; }
    }

    /// <summary>
    /// Who the app is to the driver framework: the name and the id its licence is issued to.
    /// </summary>
    public class IsvDetails
    {
        public IsvDetails(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
    }

    public interface IObservation
    {
    }

    /// <summary>
    /// Names one kind of observation and the interface it comes as.
    /// </summary>
    public class ObservationType<TObservation> where TObservation : IObservation
    {
        public ObservationType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public interface IObservationContainer
    {
        bool HasObservation<TObservation>(ObservationType<TObservation> type) where TObservation : IObservation;
        TObservation GetObservation<TObservation>(ObservationType<TObservation> type) where TObservation : IObservation;
    }
}

namespace Brimeto.Ssi.Core.Portable
{
    public class NewDriverEventArgs : EventArgs
    {
        public NewDriverEventArgs(IDriver driver)
        {
            Driver = driver;
        }

        public IDriver Driver { get; private set; }
    }
}

namespace Brimeto.Ssi.Interfaces.SensorProperties
{
    public interface ISensorProperty
    {
    }

    public interface ISensorModelProperty : ISensorProperty
    {
        string Value { get; }
    }

    public interface ISsiSensorProperties
    {
        T GetProperty<T>() where T : ISensorProperty;
    }
}
