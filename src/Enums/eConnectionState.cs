namespace synoVio.Enums
{
	/// <summary>
	/// Connection states reported by the native library, counted from zero in this order.
	/// </summary>
	internal enum eConnectionState
	{
		DISCONNECTED,
		CONNECTING,
		CRYPTOCHANNEL_CREATING,
		CRYPTOCHANNEL_ESTABLISHED,
		CONNECTED,
		AUTHORIZATION,
		AUTHORIZED,
	};
}
