/*
 * REGISTERED is 1 and NOT_REGISTERED is 2, so the default value 0 names neither.
 */
namespace synoVio.Enums
{
	internal enum eRegistrationState {
		REGISTERED = 1,
		NOT_REGISTERED
	};
}
