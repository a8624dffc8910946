namespace synoVio.Enums
{
	/// <summary>
	/// Arrives through the native callback for the limit of all users with SUCCESS as zero.
	/// </summary>
	internal enum eMaxDevicesForAllUsersChangeResult
	{
		SUCCESS,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_SERVICE_TEMPORARY_NOT_VALID,
	};
}
