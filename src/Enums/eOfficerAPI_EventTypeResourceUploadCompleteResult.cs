/*
 * Holds only SUCCESS, value 0, for a completed resource upload.
 */
namespace synoVio.Enums
{
	internal enum eOfficerAPI_EventTypeResourceUploadCompleteResult {
	    SUCCESS = 0
    };
}
