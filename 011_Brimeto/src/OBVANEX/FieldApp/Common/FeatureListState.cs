/*
 * Holds a job id, the selected entity id and an opaque list state object, all set by the
 * constructor and writable afterwards.
 */
using System;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	public class FeatureListState
	{
		public FeatureListState (Guid jobId, Guid selectedEntityId, object listState)
		{
			JobId = jobId;
			SelectedEntityId = selectedEntityId;
			ListState = listState;
		}

		public Guid JobId { get; set; }

		public Guid SelectedEntityId { get; set; }

		public object ListState { get; set; }
	}
}
