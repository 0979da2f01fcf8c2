using System;
using Brimeto.MGISSDK.Data.Field;

namespace Brimeto.OBVANEX.FieldApp.Common
{
	/// <summary>
	/// The features the user edits in forms: the start of an edit, and its store or cancel, which
	/// the lists and the map follow through the events.
	/// </summary>
	public partial class ApplicationController
	{
		public event Action<Entity, bool> EntityEditStarted;
		public event Action<Entity, bool> EntityCancelled;

		/// <summary>
		/// The form element factory the host registered.
		/// </summary>
		public ElementFactory ElementFactory
		{
			get { return Services.Get<IElementFactory>() as ElementFactory; }
		}

		public void StartEntityEdit(Entity entity, bool isNew)
		{
			if (EntityEditStarted != null)
				EntityEditStarted(entity, isNew);
		}

		/// <summary>
		/// Keeps the saved feature in the job, tells the lists and the map, and asks the sync to
		/// send it.
		/// </summary>
		public void StoreEntity(Job job, Entity entity, bool isNew)
		{
			job.StoreEntity(entity);
			if (isNew && EntityAdded != null)
				EntityAdded(entity);
			else if (!isNew && EntityChanged != null)
				EntityChanged(entity);
			SyncManager.StartSync();
		}

		public void CancelEntity(Entity entity, bool isNew)
		{
			if (EntityCancelled != null)
				EntityCancelled(entity, isNew);
		}
	}
}
