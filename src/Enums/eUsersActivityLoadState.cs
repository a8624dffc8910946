/*
 * Five states numbered from 0, so a new field defaults to NOT_LOADED.
 */
namespace synoVio.Enums {
	public enum eUsersActivityLoadState {
		NOT_LOADED,
		LOADING,
		LOADING_NEXT_BATCH,
		LOADING_FAIL,
		LOADED
	};
}
