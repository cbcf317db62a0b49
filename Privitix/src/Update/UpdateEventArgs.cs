using System;

namespace Garsatra.Update
{
	/// <summary>
	/// Result of an update check. The two ready flags report separately whether the executable and
	/// the libraries can be updated.
	/// </summary>
	public class UpdateEventArgs : EventArgs
	{
		/// <summary>
		/// False when the update list could not be retrieved or processed
		/// </summary>
		public bool IsAbleToCheckUpdates { get; }

		public bool IsExeReadyToUpdate { get; }

		public bool IsLibraryReadyToUpdate { get; }

		public UpdateEventArgs(bool isAbleCheckUpdates, bool isExeReadyToUpdate, bool isLibraryReadyToUpdate)
		{
			IsAbleToCheckUpdates = isAbleCheckUpdates;
			IsExeReadyToUpdate = isExeReadyToUpdate;
			IsLibraryReadyToUpdate = isLibraryReadyToUpdate;
		}
	}
}
