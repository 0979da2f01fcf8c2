/*
 * Wraps a receiver connection state machine and turns its transitions into public events. The
 * constructor builds the context from a fixed set of state objects and hands most of them one of
 * the private Raise methods as a callback, so transitions inside the states call back here to
 * record and publish status. Each Raise method stores its args in LastEvent before publishing, so
 * CurrentState already shows the new status when subscribers run. The public API and Dispose
 * forward straight to the context.
 */
using System;
using Brimeto.BRANELOR.GalneNix.CoralReef;
using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;
using Brimeto.BRANELOR.GalneNix.CoralReef.Gnss.Engine;
using Brimeto.BRANELOR.GalneNix.CoralReef.Transports;
using Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events;
using Brimeto.BRANELOR.PuckApp.Core.Common.Settings;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity
{
   public sealed class ReceiverWorkflow : IDisposable
   {
      public event ProtectedEventHandler<ReceiverWorkflow, BasicWorkflowEventArgs> ReceiverConnecting;
      public event ProtectedEventHandler<ReceiverWorkflow, BasicWorkflowEventArgs> ReceiverInitializing;
      public event ProtectedEventHandler<ReceiverWorkflow, BasicWorkflowEventArgs> ReceiverInitialized;
      public event ProtectedEventHandler<ReceiverWorkflow, BasicWorkflowEventArgs> ReceiverDisconnecting;
      public event ProtectedEventHandler<ReceiverWorkflow, BasicWorkflowEventArgs> ReceiverDisconnect;
      /// <summary>
      /// Carries FailedWorkflowEventArgs with a FailureReason; both FailedManagerState and
      /// FailedNotSupportedManagerState raise it through RaiseReceiverFailed.
      /// </summary>
      public event ProtectedEventHandler<ReceiverWorkflow, FailedWorkflowEventArgs> ReceiverFailed;


      private readonly ReceiverWorkflowManagerContext _stateMachine;

      /// <summary>
      /// Marked volatile so a read of LastEvent from another thread sees the most recently stored
      /// args reference rather than a cached one.
      /// </summary>
      private volatile BasicWorkflowEventArgs _lastEvent;

      public WorkflowStatus CurrentState
      {
         // Never reads a null LastEvent, because the constructor stores a Disconnected args before
         // the state machine exists.
         get { return LastEvent.Status; }
      }

      public BasicWorkflowEventArgs LastEvent
      {
         get { return _lastEvent; }
         private set { _lastEvent = value; }
      }

      /// <summary>
      /// Read from the context on every access, so it follows whatever device the state machine
      /// currently holds.
      /// </summary>
      public ISupportedDevice SelectedDevice { get { return _stateMachine.SelectedDevice; } }

      #region public event publisher methods
      private void RaiseReceiverConnecting(ISupportedDevice target)
      {
         // Observer pattern: notify whoever is interested that the system started connecting
         var args = new BasicWorkflowEventArgs(WorkflowStatus.Connecting, target);
         // Stored before Publish so handlers that query CurrentState or LastEvent inside the
         // callback already see Connecting.
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverConnecting event: {0}", args);
         ReceiverConnecting.Publish(this, args);
      }

      private void RaiseReceiverInitializing(ISupportedDevice target)
      {
         // Observer pattern: notify whoever is interested that the system started initializing
         var args = new BasicWorkflowEventArgs(WorkflowStatus.Initializing, target);
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverInitializing event: {0}", args);
         ReceiverInitializing.Publish(this, args);
      }

      private void RaiseReceiverInitialized(ISupportedDevice target)
      {
         // Observer pattern: notify whoever is interested that the system completed initializing
         var args = new BasicWorkflowEventArgs(WorkflowStatus.Initialized, target);
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverInitialized event: {0}", args);
         ReceiverInitialized.Publish(this, args);
      }

      private void RaiseReceiverDisconnecting(ISupportedDevice target)
      {
         // Observer pattern: notify whoever is interested that the system is disconnecting
         var args = new BasicWorkflowEventArgs(WorkflowStatus.Disconnecting, target);
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverDisconnecting event: {0}", args);
         ReceiverDisconnecting.Publish(this, args);
      }

      private void RaiseReceiverDisconnect(ISupportedDevice target)
      {
         // Observer pattern: notify whoever is interested that the system has been disconnected
         var args = new BasicWorkflowEventArgs(WorkflowStatus.Disconnected, target);
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverDisconnect event: {0}", args);
         ReceiverDisconnect.Publish(this, args);
      }

      private void RaiseReceiverFailed(ISupportedDevice target, FailureReason reason)
      {
         // Observer Pattern: notify whoever is interested that some failure has occurred. 
         var args = new FailedWorkflowEventArgs(target, reason);
         // FailedWorkflowEventArgs is stored in the same field as the basic args, so LastEvent and
         // CurrentState also report failures.
         LastEvent = args;
         Log.Instance(this).TraceFormat("Raising ReceiverFailed event: {0}", args);
         ReceiverFailed.Publish(this, args);
      }
      #endregion

      #region lifecycle management
      public ReceiverWorkflow(IApplicationPaths paths)
      {
         // The initial event has a null device, so consumers of LastEvent must allow a null target
         // before any connection attempt.
         LastEvent = new BasicWorkflowEventArgs(WorkflowStatus.Disconnected, null);
         // States are passed positionally, so the order must match the context's constructor.
         // RaiseReceiverDisconnect is shared by the Disconnected, ResumeDisconnecting and
         // SwitchingClosingStream states, and RaiseReceiverDisconnecting by the
         // StandardDisconnecting and SwitchingDisconnecting states, so a single event can come
         // from several paths. Only the Initializing state receives the application paths.
         _stateMachine = new ReceiverWorkflowManagerContext(
               new State.DisconnectedManagerState(RaiseReceiverDisconnect),
               new State.ConnectingManagerState(RaiseReceiverConnecting),
               new State.StandardClosingStreamState(),
               new State.StandardDisconnectingManagerState(RaiseReceiverDisconnecting),
               new State.FailedManagerState(RaiseReceiverFailed),
               new State.FailedNotSupportedManagerState(RaiseReceiverFailed),
               new State.InitializedManagerState(RaiseReceiverInitialized),
               new State.InitializingManagerState(RaiseReceiverInitializing, paths),
               new State.ResumeClosingStreamState(),
               new State.ResumeDisconnectingState(RaiseReceiverDisconnect),
               new State.SwitchingDisconnectingState(RaiseReceiverDisconnecting),
               new State.SwitchingClosingStreamState(RaiseReceiverDisconnect)
            );
      }
      #endregion

      #region public api
      /// <summary>
      /// Fetched from the context on each access, so the adapter returned depends on the current
      /// state.
      /// </summary>
      public IGNSSEngineAdapter GnssEngine { get { return _stateMachine.GnssEngine; } }

      public bool EstablishControl(ISupportedDevice targetReceiver)
      {
         // Returns the context's result unchanged; this class adds no checks on the target.
         return _stateMachine.OnEstablishControl(targetReceiver);
      }

      public void RelinquishControl()
      {
         _stateMachine.OnRelinquishControl();
      }

      public void LogDiagnostics()
      {
         _stateMachine.LogDiagnostics();
      }
      #endregion

      public void Dispose()
      {
         // Only the context is disposed; subscribers stay attached to the events.
         _stateMachine.Dispose();
      }
   }
}
