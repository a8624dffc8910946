namespace synoVio.Enums
{
	/// <summary>
	/// Login page's own state, shown in its status text.
	/// </summary>
	internal enum eLoginStatusEnum
	{
		LOGGED_OUT,
		AUTHORIZATION,
		LOGGED_IN,
	};
}
