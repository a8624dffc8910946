namespace synoVio.Enums
{
	/// <summary>
	/// Kind of an activity event; the kinds take 0 to 11 in this order, and any other value is
	/// UNDEFINED. The eOfficerAPI_EventType*Result enums give the results those events report.
	/// </summary>
	internal enum eOfficerAPI_EventId
	{
		UNDEFINED = -1,
		REGISTER_STARTED,
		REGISTER_COMPLETED,
		LOGIN,
		LOGOUT,
		RESOURCE_CREATE,
		RESOURCE_UPLOAD_COMPLETE,
		RESOURCE_CHECK,
		RESOURCE_DOWNLOAD_COMPLETE,
		RESOURCE_READ,
		RESOURCE_RECALL,
		DEVICE_BLOCKED,
		DEVICE_DELETED,
	};
}
