/*
 * Event arguments that report a workflow's status and the device it concerns. The failure subclass
 * fixes the status to Failed and adds a reason. Each ToString builds one readable line, and the
 * subclass appends the reason to the base text.
 */
using System;

using Brimeto.BRANELOR.GalneNix.CoralReef.DeviceCatalog;

namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.Events
{
    public class BasicWorkflowEventArgs : EventArgs
    {
        /// <summary>
        /// Internal, so only code in this assembly can create the base type directly; outside code
        /// can only create the failure subclass, through its public constructor.
        /// </summary>
        internal BasicWorkflowEventArgs( WorkflowStatus status, ISupportedDevice selected )
        {
            Status = status;
            Selected = selected;
        }

        public WorkflowStatus Status { get; private set; }

        public ISupportedDevice Selected { get; private set; }

        public override string ToString()
        {
            return string.Format( "Workflow Event: {0}, for device: {1}", Status, Selected );
        }
    }

    public class FailedWorkflowEventArgs : BasicWorkflowEventArgs
    {
        public FailedWorkflowEventArgs( ISupportedDevice selected, FailureReason reason )
            : base( WorkflowStatus.Failed, selected )
        {
            Reason = reason;
        }

        public FailureReason Reason { get; private set; }

        public override string ToString()
        {
            return base.ToString() + ( string.Format( ", reason: {0}", Reason ) );
        }
    }
}
