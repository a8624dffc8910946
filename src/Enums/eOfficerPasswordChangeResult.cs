/*
 * Implicit values 0 to 2, received from native code through OnOfficerPasswordChangeHandler.
 */
namespace synoVio.Enums
{
	internal enum eOfficerPasswordChangeResult {
		SUCCESS,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
