namespace synoVio.Enums
{
	/// <summary>
	/// SUCCESS is set to 0, so FAIL_SERVICE_TEMPORARY_NOT_VALID takes the value 1.
	/// </summary>
	internal enum eUsersEventsLoadResult
	{
		FAIL_NOT_STARTED = -2,          // the request wasn't started
		FAIL_BY_CLIENT_INVALID_DATETIME = -1,   // the requested datetime range is invalid - no need to send request to server and connect
		SUCCESS = 0,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
