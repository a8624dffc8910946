/*
 * A two-method contract, Start and Stop, that callers use without knowing the implementing type.
 */
namespace synoVio.Services {
	public interface IService {
		void Start();
		void Stop();
	}
}
