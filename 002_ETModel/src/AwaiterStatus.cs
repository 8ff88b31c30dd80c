namespace ETModel
{
	/// <summary>
	/// Simple enum with the various states that an awaitable object can have.
	/// </summary>
	public enum AwaiterStatus
	{
		/// <summary>
		/// The channel is incomplete.
		/// </summary>
		Pending,

		/// <summary>
		/// The channel completed successfully.
		/// </summary>
		Succeeded,

		/// <summary>
		/// The channel failed with an error.
		/// </summary>
		Faulted,

		/// <summary>
		/// The channel has been canceled.
		/// </summary>
		Canceled
	}
}
