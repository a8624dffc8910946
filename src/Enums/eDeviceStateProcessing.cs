namespace synoVio.Enums
{
	/// <summary>
	/// PROCESSING while a block, unblock or delete request for the device is in flight.
	/// </summary>
	internal enum eDeviceStateProcessing
	{
		NONE,
		PROCESSING,
	};
}
