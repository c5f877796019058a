/*
 * Contract for writing, reading and clearing typed objects stored under string keys.
 */
namespace EvviTo.Shared {
	public interface IDatastore {
		void WriteSecureObject<T>(string key, T value);
		T GetSecureObject<T>(string key);
		void ClearSecureObject(string key);
	}
}
