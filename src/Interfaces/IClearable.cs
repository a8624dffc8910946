/*
 * A one-method contract that lets callers invoke Clear() on any implementer.
 */
namespace synoVio.Interfaces {
	internal interface IClearable {
		void Clear();
	}
}
