/*
 * INTERNAL is 1 and EXTERNAL is 2, so the default value 0 names neither.
 */
namespace synoVio.Enums
{
	public enum eUserType
	{
		INTERNAL = 1,
		EXTERNAL
	}
}
