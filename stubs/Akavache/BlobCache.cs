// Stand-in for the Akavache package: the static entry point to the caches that the app uses.
using Akavache.Sqlite3;

namespace Akavache
{
	public static class BlobCache
	{
		static readonly object gate = new object();
		static IBlobCache localMachine;
		static ISecureBlobCache secure;
		static IBlobCache inMemory;

		public static string ApplicationName { get; set; } = "Akavache";

		public static IBlobCache LocalMachine
		{
			get { lock (gate) { return localMachine ?? (localMachine = new SQLitePersistentBlobCache("blobs.json")); } }
		}

		public static ISecureBlobCache Secure
		{
			get { lock (gate) { return secure ?? (secure = new SQLitePersistentBlobCache("secret.json")); } }
		}

		public static IBlobCache InMemory
		{
			get { lock (gate) { return inMemory ?? (inMemory = new SQLitePersistentBlobCache(null)); } }
		}
	}
}
