namespace synoVio.Enums
{
	/// <summary>
	/// Failure codes run from -3 to -1 with zero for success, matching the native result values.
	/// </summary>
	internal enum eOfficerAPI_EventTypeResourceCreateResult {
		SERVICE_TEMPORARY_NOT_VALID        = -3,    // server reported service temporary not valid
		FAIL_BY_READ_ONLY_MODE             = -2,    // resource creation disabled by file storage strategy
		FAIL_BY_INVALID_USER_IN_ADDRESSEE  = -1,    // some address of addressee list doesn't refer to any registered user
		SUCCESS                            = 0      // operation was successful
    };
}
