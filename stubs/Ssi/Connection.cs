// Stand-in for the receiver driver framework's connection contracts (Brimeto.Ssi.Connection).
using System;
using System.Collections.Generic;

namespace Brimeto.Ssi.Connection
{
    /// <summary>
    /// The sensor's link state (not the SDK's Brimeto.MGISSDK.Positions.ConnectionState).
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The enums and interfaces here only name contracts and carry no behaviour, and each class
        /// just stores what its constructor is given. A ConnectionSettings built from a type alone
        /// starts with an empty, changeable parameter list.
        /// </summary>
        Disconnected,
        Connecting,
        Connected,
        Disconnecting,
        ConnectionLost,
        Error
    }

    public enum ConnectionType
    {
        Unspecified,
        Bluetooth,
        AndroidService
    }

    public enum ConnectionParameterType
    {
        ExternalSettings,
        AndroidServiceSettings
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState connectionState)
        {
            ConnectionState = connectionState;
        }

        public ConnectionState ConnectionState { get; private set; }
    }

    public class ConnectionSettings
    {
        public ConnectionSettings(ConnectionType connectionType)
            : this(connectionType, new List<IConnectionParameter>())
        {
        }

        public ConnectionSettings(ConnectionType connectionType, List<IConnectionParameter> parameters)
        {
            ConnectionType = connectionType;
            Parameters = parameters;
        }

        public ConnectionType ConnectionType { get; private set; }
        public List<IConnectionParameter> Parameters { get; private set; }
    }

    public interface IConnectionParameter
    {
    }

    /// <summary>
    /// The link to a receiver that the app opens itself and the driver talks through.
    /// </summary>
    public interface ICommunicator
    {
        event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
        ConnectionState ConnectionState { get; }
        EventHandler<MessageReceivedArgs> MessageReceived { get; set; }
        bool Connect();
        bool Disconnect();
        void PushMessage(byte[] message);
    }

    public interface ITCPCommunicator : ICommunicator
    {
        string IpAddress { get; set; }
        int Port { get; set; }
    }

    public interface IAndroidServiceConnectionSettingsProvider
    {
    }

    public interface IConnectionParameterExternalSettings : IConnectionParameter
    {
        ICommunicator Communicator { get; set; }
    }

    public interface IConnectionParameterAndroidServiceSettings : IConnectionParameter
    {
        IAndroidServiceConnectionSettingsProvider AndroidServiceConnectionSettingsProvider { get; set; }
    }

    public class ByteReceivedArgs : EventArgs
    {
        public ByteReceivedArgs(byte value)
        {
            Value = value;
        }

        public byte Value { get; private set; }
    }

    /// <summary>
    /// A block of received bytes: the first Length bytes of Message.
    /// </summary>
    public class MessageReceivedArgs : EventArgs
    {
        public MessageReceivedArgs(byte[] message, int length)
        {
            Message = message;
            Length = length;
        }

        public byte[] Message { get; private set; }
        public int Length { get; private set; }
    }
}
