namespace synoVio.Enums
{
	/// <summary>
	/// Role a session logs in with; sent to and reported by the native library.
	/// </summary>
	internal enum eAppUserType
	{
		OFFICER,
		ADMIN,
		CHARGER,
	};
}
