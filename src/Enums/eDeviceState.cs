namespace synoVio.Enums
{
	/// <summary>
	/// A device is BLOCKED while its login is not permitted.
	/// </summary>
	internal enum eDeviceState
	{
		NORMAL,
		BLOCKED,
	};
}
