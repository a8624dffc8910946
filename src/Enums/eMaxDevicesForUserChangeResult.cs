namespace synoVio.Enums
{
	/// <summary>
	/// Arrives through the native callback for one user's limit with SUCCESS as zero.
	/// </summary>
	internal enum eMaxDevicesForUserChangeResult
	{
		SUCCESS,
		FAIL_USER_NOT_FOUND,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID,
	};
}
