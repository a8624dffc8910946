namespace synoVio.Enums
{
	/// <summary>
	/// Failures are negative and zero is success; keep the values in step with the native codes.
	/// </summary>
	internal enum eOfficerAPI_EventTypeResourceRecallResult {
		SERVICE_TEMPORARY_NOT_VALID = -3,   // server reported service temporary not valid
		RESOURCE_NOT_FOUND = -2,            // resource not found
		RESOURCE_NO_RIGHTS = -1,            // resource found but user has no rights to recall it
		SUCCESS = 0                         // operation was successful
    };
}
