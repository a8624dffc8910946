/*
 * Values 0 to 2, received from native code through OnAPIDeviceDeleteResultHandler.
 */
namespace synoVio.Enums
{
	internal enum eUserDeviceDeleteResult {
		SUCCESS,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
    };
}
