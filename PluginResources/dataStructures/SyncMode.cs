namespace PluginResources.dataStructures
{
	/// <summary>
	/// Direction of a clash synchronisation: from the host to the server, or back into the host.
	/// </summary>
	public enum SyncMode
	{
		INIT,
		SyncTo3dRepo,
		SyncToHost
	}

	public enum SyncStatus
	{
		INIT,
		PENDING,
		IN_PROGRESS,
		SUCCESS,
		FAILED,
		NO_DIFF
	}
}
