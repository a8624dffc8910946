/*
 * Load states numbered 0 to 3, so an unset value reads as NOT_LOADED.
 */
namespace synoVio.Enums {
	public enum eUsersLoadState {
		NOT_LOADED,
		LOADING,
		LOADING_FAIL,
		LOADED
	};
}
