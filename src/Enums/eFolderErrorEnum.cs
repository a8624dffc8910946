namespace synoVio.Enums
{
	/// <summary>
	/// Why the keys folder field is marked.
	/// </summary>
	internal enum eFolderErrorEnum
	{
		INVALID_PATH,
		FILE_INVALID,
		KEYS_NOT_FOUND,
	};
}
