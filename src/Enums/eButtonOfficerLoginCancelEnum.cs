namespace synoVio.Enums
{
	/// <summary>
	/// What the login page's second button does.
	/// </summary>
	internal enum eButtonOfficerLoginCancelEnum
	{
		CANCEL,
		LOG_OUT,
	};
}
