/*
 * Results of reading a resource: failures run from -3 to -1, and SUCCESS is 0.
 */
namespace synoVio.Enums
{
	internal enum eOfficerAPI_EventTypeResourceRead {
		HAS_NO_RIGHTS = -3,
		SERVICE_TEMPORARY_NOT_VALID = -2,
		RESOURCE_NOT_FOUND = -1,
		SUCCESS = 0,
    };
}
