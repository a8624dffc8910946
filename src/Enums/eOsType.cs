/*
 * OS kinds numbered 0 to 3, carried by eAppData.osType.
 */
namespace synoVio.Enums
{
	internal enum eOsType
	{
		WINDOWS,
		MACOSX,
		IOS,
		ANDROID,
	}
}
