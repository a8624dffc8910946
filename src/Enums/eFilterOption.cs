namespace synoVio.Enums
{
	/// <summary>
	/// Event field that an activity filter row matches.
	/// </summary>
	internal enum eFilterOption
	{
		EVENT_NAME,
		USER_ACCOUNT,
		DEVICE_ID,
		OS,
		IP,
	};
}
