// Stand-in for Akavache's IBlobCache: a store of serialised objects by key.
namespace Akavache
{
	public interface IBlobCache
	{
		void Insert(string key, string json);

		/// <exception cref="System.Collections.Generic.KeyNotFoundException">The key is absent.</exception>
		string Get(string key);

		void Invalidate(string key);
	}
}
