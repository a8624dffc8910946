namespace synoVio.Enums
{
	/// <summary>
	/// Arrives through the native password change callback with SUCCESS as zero, so keep the order.
	/// </summary>
	internal enum eUserPasswordChangeResult {
		SUCCESS,                 // password was successfully changed
		FAIL_USER_NOT_FOUND,     // password change denied - user not found
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
