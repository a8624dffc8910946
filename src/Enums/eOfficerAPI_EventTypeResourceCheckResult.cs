namespace synoVio.Enums
{
	/// <summary>
	/// Negative values are failures and zero is success; the numbers must match the codes the
	/// native library reports.
	/// </summary>
	internal enum eOfficerAPI_EventTypeResourceCheckResult {
		SERVICE_TEMPORARY_NOT_VALID = -5,           // server reported service temporary not valid
		RESOURCE_NOT_FOUND = -4,                    // resource doesn't exist
		SENDER_MISMATCH = -3,                       // some interactions cannot be done by non-sender
		HAS_NO_RIGHTS = -2,                         // this part of resource wasn't send for user
		RESOURCE_RECALLED_BY_OWNER = -1,            // resource was recalled by owner
		SUCCESS = 0,                                // operation was successful
    };
}
