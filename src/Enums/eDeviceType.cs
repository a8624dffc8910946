namespace synoVio.Enums
{
	/// <summary>
	/// Kind of a user's device, told by the OS of its applications; zero is kept for none.
	/// </summary>
	internal enum eDeviceType
	{
		MOBILE = 1,
		PC,
	};
}
