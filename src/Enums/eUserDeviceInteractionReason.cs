/*
 * Implicit values: SUCCESS is 0, and the three failures are 1 to 3.
 */
namespace synoVio.Enums
{
	internal enum eUserDeviceInteractionReason {
		SUCCESS,
		FAIL_USER_DEVICE_NOT_FOUND,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
    };
}
