using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace GNSSServerProxy
{
	//This object is used to handle connections. It then signals events which the Listen object has
	//subscribed to and handled. This allows this object to be used for listening or making connections
	//which have a number of potential use cases.
	public class Connection : IDisposable
	{
		//Events for delegate handling for various interesting things that can happen a live connection
		//after it has been established.
		public delegate void ConnectionDataHandler(Byte[] streamData);
		public delegate void ConnectionClosedHandler(Connection connection);
		public delegate void ConnectionIdleHandler();
		public delegate void ConnectionTimeoutHandler();

		private TcpClient _socket;
		private NetworkStream _stream;
		private Thread _threadObject;
		private LockedWaitHandle _endThreadEvent;

		//Below are handlers objects that handle the events, below that are a couple of events specifically
		//for the Connection object. I have a certain level of contempt for the whole .event-delegate thing.
		private ConnectionDataHandler onConnectionData;
		/// <summary>
		/// Synchronized accessors lock on this instance while changing handler lists; raising reads
		/// the field without that lock.
		/// </summary>
		public event ConnectionDataHandler OnConnectionData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onConnectionData += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onConnectionData -= value; }
		}

		private ConnectionClosedHandler onConnectionClosed;
		public event ConnectionClosedHandler OnConnectionClosed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onConnectionClosed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onConnectionClosed -= value; }
		}

		private ConnectionIdleHandler onConnectionIdle;
		public event ConnectionIdleHandler OnConnectionIdle
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onConnectionIdle += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onConnectionIdle -= value; }
		}

		private ConnectionTimeoutHandler onConnectionTimeout;
		public event ConnectionTimeoutHandler OnConnectionTimeout
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onConnectionTimeout += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onConnectionTimeout -= value; }
		}

		public Connection()
		{
			//This object is itself a thread object that is accepting/handling calls. It goes idle when there
			//is no activity on the socket.
			_endThreadEvent = new LockedWaitHandle(new ManualResetEvent(false));
		}

		public bool Accept(TcpClient socket)
		{
            _socket = socket;
			_stream = _socket.GetStream();
			return Start();
		}

		public bool Connect(IPAddress serverAddress, Int32 serverPort, out int errorCode)
		{
			bool result = false;
			errorCode = 0;
			// Only one socket per object, so a second Connect returns false with errorCode 0.
			if (_socket != null) return result;

			IPEndPoint endPoint = null;
			TcpClient client = null;
			try
			{
				endPoint = new IPEndPoint(serverAddress, serverPort);
				client = new TcpClient(endPoint.AddressFamily);
				client.Connect(endPoint);
				result = true;
			}
			catch (SocketException ex)
			{
				client = null;
				endPoint = null;
				Logger.Instance.LogFatal(ex);
				// errorCode is set only for SocketException; other exceptions, such as an
				// out-of-range port, reach the caller.
				errorCode = ex.ErrorCode;
			}
			if (result)
			{
                _socket = client;
				_stream = _socket.GetStream();
				result = Start();
			}

			return result;
		}

		public void Disconnect()
		{
			Stop();
		}

		public bool Send(Byte[] dataObject)
		{
            if (_socket == null || dataObject == null || dataObject.Length == 0)
                return false;

            LockedWaitHandle endEvent = _endThreadEvent;
            if (endEvent == null || (_endThreadEvent.WaitOne(0, false) == true))
                return false;

            bool result = true;
            try
            {
                Stream stream = _stream;
                if (stream != null)
                    stream.Write(dataObject, 0, dataObject.Length);
            }
            catch (Exception ex)
            {
                // A failed write sets the end event, so the reader loop stops, closes the socket
                // and raises the closed event.
                endEvent.Set();
                if (onConnectionTimeout != null)
                    onConnectionTimeout();
                Logger.Instance.LogFatal(ex);
                result = false;
            }
            return result;
		}

		//Start handling data from the connection. The thread will then either dump out on it's own or an outside
		//call to stop this will shut if down as well.
		protected bool Start()
		{
			bool result = false;
			try
			{
                LockedWaitHandle endEvent = _endThreadEvent;
                // Clears an end signal left by an earlier link so a reused Connection's new reader
                // loop does not exit at once.
                if (endEvent != null)
					endEvent.Reset();

				//Set up a thread to handle incoming connection data
				_threadObject = new Thread(HandleStream);
				// Background, so a reader still running does not keep the process alive.
				_threadObject.IsBackground = true;
				_threadObject.Start();
				result = true;
			}
			catch (Exception ex)
			{
				Logger.Instance.LogFatal(ex);
			}
			return result;
		}
		protected void Stop()
		{
            LockedWaitHandle endEvent = _endThreadEvent;
            // If the reader loop already set the end event itself, Stop does nothing, because the
            // loop closes the socket on its own way out.
            if (endEvent == null || endEvent.WaitOne(0, false) == true || _threadObject == null)
                return;

            endEvent.Set();

			try
			{
				// Joining from the reader thread itself would block forever, which happens when
				// Stop is reached from one of its own event handlers, so the join is skipped
				// there.
				if (Thread.CurrentThread.ManagedThreadId != _threadObject.ManagedThreadId)
					_threadObject.Join();
			}
			catch (Exception ex)
			{
				Logger.Instance.LogFatal(ex);
			}
			// Both Stop and the end of HandleStream reach this, so the null check at its top lets
			// the later call return without work.
			CloseStreamAndSocket();
		}

		protected void CloseStreamAndSocket()
		{
            if (_socket == null && _stream == null)
                return;

			try
			{
                _stream.Close();
                _socket.Close();
                _stream.Dispose();
			}
			catch (Exception ex)
			{
				Logger.Instance.LogFatal(ex);
			}
            _stream = null;
            _socket = null;
		}

		protected void HandleStream()
		{
            LockedWaitHandle endEvent = _endThreadEvent;
            // With no socket there is nothing to read, and setting the event makes Send and Stop
            // treat the link as ended.
            if (_socket == null)
            {
                if (endEvent != null)
                    endEvent.Set();
                return;
            }

			Boolean triggeredEvent = false;
			// The loop ends only when the end event is set, by Stop, a failed Send, a remote
			// close or a failed read below.
			while (endEvent != null && (endEvent.WaitOne(0, false) == false))
			{
				try
				{
                    NetworkStream networkStream = _stream;
                    if (networkStream != null && !networkStream.DataAvailable)
					{
						TcpClient socket = _socket;
						if (socket != null && socket.Client.Poll(0, SelectMode.SelectRead) && !networkStream.DataAvailable)
						{
							endEvent.Set();  //Readable with nothing to read means the remote end has closed.
							continue;
						}
						if (!triggeredEvent)
						{
                            triggeredEvent = true;  //We only want to fire off the event once per idle message.
							if (onConnectionIdle != null)
								onConnectionIdle();
						}
						Thread.Sleep(500);  //Allows other threads to do their work
					}
					else
					{
                        triggeredEvent = false; //We have data, so the next time we go idle will send the idle message.
                        try
                        {
							if (onConnectionData != null)
							{
								try
								{
                                    Int32 bytesAvailable = BytesAvailable(_socket);
									Byte[] streamData = new Byte[bytesAvailable];
                                    networkStream.Read(streamData, 0, bytesAvailable);
									onConnectionData(streamData);
									streamData = null;
								}
								catch (Exception ex)
								{
                                    if (endEvent != null)
                                        endEvent.Set();
									if (onConnectionTimeout != null)
										onConnectionTimeout();
									Logger.Instance.LogFatal(ex);
								}
							}
                        }
                        catch (Exception ex)
						{
                            if (endEvent != null)
                                endEvent.Set();
							if (onConnectionTimeout != null)
								onConnectionTimeout();
							Logger.Instance.LogFatal(ex);
						}
					}
				}
				catch (Exception ex)
				{
                    if (endEvent != null)
                        endEvent.Set();
					if (onConnectionTimeout != null)
						onConnectionTimeout();
					Logger.Instance.LogFatal(ex);
				}
			}
			CloseStreamAndSocket();
			if (onConnectionClosed != null)
				onConnectionClosed(this);
		}

		private int BytesAvailable(TcpClient socket)
		{
			// The byte count waiting to be read, the size for the next Read.
			return socket.Client.Available;
		}

		public void Dispose() //From IDisposable
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(Boolean disposing)
		{
			// There is no finalizer, so only the disposing path has work.
			if (!disposing) return;
			// Stop runs first because the reader thread checks the handle being closed below.
			Stop();
            LockedWaitHandle endEvent = _endThreadEvent;
            if (endEvent != null)
            {
                endEvent.Close();
                endEvent = null;
            }
            _threadObject = null;
		}
	}
}
