/*
 * SUCCESS is 0 and FAIL_SERVICE_TEMPORARY_NOT_VALID is 1, both received through
 * OnAPIUsersRegisteredReceivedHandler.
 */
namespace synoVio.Enums
{
	internal enum eUsersRegisteredResult {
		SUCCESS,
		FAIL_SERVICE_TEMPORARY_NOT_VALID
	};
}
