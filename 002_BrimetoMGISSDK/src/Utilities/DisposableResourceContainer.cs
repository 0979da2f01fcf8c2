namespace Brimeto.MGISSDK.Utilities
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A utility class to help manage GDI+ resources. Add a resource to the container
	/// after allocating it. When you are ready to dispose them call DisposeAll and
	/// they will be cleaned up in one atomic sweep.
	/// </summary>
	public class DisposableResourceContainer
	{
		#region Life-Cycle

		/// <summary>
		/// Default constructor takes no parameters.
		/// </summary>
		public DisposableResourceContainer() { }

		#endregion

		#region Public Methods
		/// <summary>
		/// Adds a disposable resource to the container
		/// </summary>
		/// <typeparam name="T">Type derived from IDisposable.</typeparam>
		/// <param name="newResource">Recource being added to the container.</param>
		/// <returns>The recource is returned so you can directly assign</returns>
		public T Add<T>(T newResource) where T : IDisposable
		{
			// The same resource may be added more than once. RemoveAndDisposeAll would then
			// dispose it once for each entry.
			_disposableResources.Add(newResource);
			return newResource;
		}

		/// <summary>
		/// Gracefully dispose of a resource.
		/// </summary>
		/// <typeparam name="T">Type derived from IDisposable.</typeparam>
		/// <param name="resource">Resource to be disposed of.</param>
		public void RemoveAndDispose<T>(T resource) where T : IDisposable
		{
			if (resource != null)
			{
				// Remove drops only the first matching entry. The resource is disposed even if it
				// was never added to the container.
				_disposableResources.Remove(resource);
				resource.Dispose();
			}
		}

		/// <summary>
		/// Iterate over the collection and dispose of all that were added.
		/// </summary>
		public void RemoveAndDisposeAll()
		{
			foreach(IDisposable resource in _disposableResources)
			{
				resource.Dispose();
			}
			// The list is cleared only after every Dispose call returns. If one Dispose throws,
			// the remaining entries stay in the list and are not disposed.
			_disposableResources.Clear();
		}
		#endregion

		#region Private Fields

		private List<IDisposable> _disposableResources = new List<IDisposable>();

		#endregion
	}
}
