/*
 * Values 0 to 3, received through OnUserDeviceLoginPermissionSetHandler from native code.
 */
namespace synoVio.Enums
{
	internal enum eUserDeviceLoginPermissionSetResult {
		SUCCESS,
		FAIL_USER_DEVICE_NOT_FOUND,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
