/*
 * FAIL_NOT_STARTED is -1, SUCCESS is 0, and the other failures are 1 to 3.
 */
namespace synoVio.Enums
{
	internal enum eUserInfoLoadResult
	{
		FAIL_NOT_STARTED = -1,
		SUCCESS,
		FAIL_USER_NOT_FOUND,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
