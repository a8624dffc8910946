/*
 * Results for starting a registration: failures count up implicitly from -7 to -1, and SUCCESS is
 * 0.
 */
namespace synoVio.Enums
{
	internal enum eOfficerAPI_EventTypeRegisterStartedResult
	{
		USER_DEVICES_LIMIT_REACHED = -7,
		USER_ANTIBRUTEFORCE_CHECK_NOT_ALLOWED,
		USER_NOT_FOUND,
		USER_BLOCKED,
		USER_DEVICE_BLOCKED,
		USER_PHONE_NUMBER_NOT_VALID,
		USER_PHONE_NUMBER_COUNTRY_NOT_SUPPORTED,
		SUCCESS = 0,
	}
}
