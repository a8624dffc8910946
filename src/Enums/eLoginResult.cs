namespace synoVio.Enums
{
	/// <summary>
	/// SUCCESS is zero and the failures follow in order, as the login callback delivers them.
	/// </summary>
	internal enum eLoginResult
	{
		SUCCESS,
		FAIL_PASSWORD_IS_TOO_SHORT,
		FAIL_KEYS_FILE_NOT_FOUND,
		FAIL_KEYS_FILE_INVALID,
		FAIL_INVALID_WEB_PROXY_IP_ADDRESS,
		FAIL_WRONG_PASSWORD,
		FAIL_SERVICE_TEMPORARY_NOT_VALID,
	};
}
