public enum PlatformStatus
{
	/// <summary>
	/// NotInitialized is 0, so a field that is never set reads as not initialized.
	/// </summary>
	NotInitialized = 0,
	Initalized
}
