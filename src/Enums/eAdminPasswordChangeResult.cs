namespace synoVio.Enums
{
	/// <summary>
	/// Arrives through the native admin password change callback with SUCCESS as zero.
	/// </summary>
	internal enum eAdminPasswordChangeResult
	{
		SUCCESS,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID,
	};
}
