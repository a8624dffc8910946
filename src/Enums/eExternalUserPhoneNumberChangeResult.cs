namespace synoVio.Enums
{
	/// <summary>
	/// Arrives through the native phone number change callback with SUCCESS as zero.
	/// </summary>
	internal enum eExternalUserPhoneNumberChangeResult
	{
		SUCCESS,
		FAIL_USER_NOT_FOUND,
		FAIL_OFFICER_SESSION_TIMED_OUT,
		FAIL_INVALID_PHONE_NUMBER,
		FAIL_SERVICE_TEMPORARY_NOT_VALID,
	};
}
