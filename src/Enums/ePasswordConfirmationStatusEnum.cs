/*
 * Numbering starts at 1, so the default value 0 matches neither member.
 */
namespace synoVio.Enums
{
	public enum ePasswordConfirmationStatusEnum
	{
		TOO_SHORT = 1,
		NOT_SAME
	}
}
