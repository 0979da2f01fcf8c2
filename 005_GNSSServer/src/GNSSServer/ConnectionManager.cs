using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using GNSSServerProxy;

namespace GNSSServer
{
   /// <summary>
   /// Manages client connections to the GNSS Server.
   /// </summary>
   internal class ConnectionManager : IDisposable
   {
      /// <summary>
      /// Manages the connection between client and server.
      /// </summary>
      public void ManageConnection()
      {
         Logger.Instance.LogDebug("Server has started.");

         // Start listening for client request
         IPEndPoint localEndPoint = new IPEndPoint(_localAddress, _localPort);
         _listener = new TcpListener(localEndPoint);
         _listener.Start();

         // Enter the listening loop.
         ClientConnection client = null;
         while (!IsInterrupted)
         {
            try
            {
               Logger.Instance.LogDebug("Server is listening for a connection...");
               // Clear any disconnect signal left by the previous client, or the WaitOne below
               // would return at once for the new client.
               _disconnectEvent.Reset();

               // Create new client
               client = new ClientConnection();
               client.ConnectionClosed += OnConnectionClosed;
               client.ConnectionTerminateRequest += OnConnectionTerminateRequest;

               // Wait for client to request connection
               client.Accept(_listener.AcceptTcpClient());

               Logger.Instance.LogDebug("Client: connected.");

               // Wait for client to close connection
               _disconnectEvent.WaitOne();

            }
            catch (Exception ex)
            {
               Logger.Instance.LogFatal(ex);
               Interrupt();
            }

            // Each client is disposed before the next accept, so only one is served at a time.
            client.Dispose();
            client = null;
         }

         // The loop ends only after Interrupt, which has already stopped the listener.
         _listener = null;

         Logger.Instance.LogDebug("Server has finished.");
      }

      /// <summary>
      /// Interrupt the connection loop and close connection.  If no client connection, force connection.
      /// </summary>
      public void Interrupt()
      {
         _interruptEvent.Set();
         // Also wakes the loop if it is waiting on a connected client.
         _disconnectEvent.Set();
         // Stopping the listener makes a blocked AcceptTcpClient throw, so an interrupt also ends
         // a wait for a client that never arrives.
         _listener.Stop();
      }

      /// <summary>
      /// Free all resources.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Dispose method.
      /// </summary>
      /// <param name="disposing"> Flag for disposal. </param>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            // After this, Interrupt and IsInterrupted must not be called, because the events are
            // null.
            _interruptEvent.Close();
            _interruptEvent = null;
            _disconnectEvent.Close();
            _disconnectEvent = null;
         }
      }

      /// <summary>
      /// Gets whether the operation will be interrupted.
      /// </summary>
      public bool IsInterrupted
      {
         // A zero timeout polls without blocking; the manual-reset event stays set once
         // interrupted.
         get { return _interruptEvent.WaitOne(0, false); }
      }

      /// <summary>
      /// Handles the connection closed event.
      /// </summary>
      /// <param name="connection"> Connection. </param>
      private void OnConnectionClosed(ClientConnection connection)
      {
         Logger.Instance.LogDebug("Client: disconnected.");

         _disconnectEvent.Set();
      }

      /// <summary>
      /// Handles the connection terminate request event.
      /// </summary>
      /// <param name="connection"> Connection. </param>
      private void OnConnectionTerminateRequest(ClientConnection connection)
      {
         // Interrupt first, so that when OnConnectionClosed wakes the loop, it sees IsInterrupted
         // and exits instead of accepting another client.
         Interrupt();

         Logger.Instance.LogDebug("Terminating due to request...");

         OnConnectionClosed(connection);
      }

      /// <summary>
      /// Local IP Address.
      /// </summary>
      private IPAddress _localAddress = IPAddress.Parse("127.0.0.1");

      /// <summary>
      /// Local TCP Port.
      /// </summary>
      private int _localPort = 504;

      /// <summary>
      /// Event to interrupt operations.
      /// </summary>
      private EventWaitHandle _interruptEvent = new ManualResetEvent(false);

      /// <summary>
      /// Event to signal disconnet.
      /// </summary>
      private EventWaitHandle _disconnectEvent = new ManualResetEvent(false);

      /// <summary>
      /// Listener.
      /// </summary>
      private TcpListener _listener;
   }
}
