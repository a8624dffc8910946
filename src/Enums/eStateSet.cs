/*
 * UNSET is 1, not 0, so default(eStateSet) matches no member.
 */
namespace synoVio.Enums {
	public enum eStateSet {
		UNSET = 1,
		ERROR,
		SUCCESSFUL
	};
}
