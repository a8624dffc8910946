namespace synoVio.Enums
{
	/// <summary>
	/// Kind of an application on a user's device; eAppData.appType reads it from native memory.
	/// </summary>
	internal enum eAppType
	{
		DESKTOP_CLIENT,
		MOBILE_CLIENT,
		WEB_CLIENT,
	};
}
