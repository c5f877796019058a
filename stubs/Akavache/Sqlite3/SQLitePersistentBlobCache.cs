// Stand-in for Akavache.Sqlite3's SQLitePersistentBlobCache: keeps its objects as JSON in a file under
// LocalApplicationData/<BlobCache.ApplicationName>/, read and written on each call (in memory when no file is named).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Akavache.Sqlite3
{
	public class SQLitePersistentBlobCache : ISecureBlobCache
	{
		readonly string fileName;
		readonly Dictionary<string, string> inMemory = new Dictionary<string, string>();

		public SQLitePersistentBlobCache(string fileName)
		{
			this.fileName = fileName;
		}

		string FilePath
		{
			get
			{
				var folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), BlobCache.ApplicationName);
				return Path.Combine(folder, fileName);
			}
		}

		/// <summary>
		/// Takes JSON text and has written it by the time it returns, unlike Akavache's Insert,
		/// which takes bytes and an optional expiry and returns an observable.
		/// </summary>
		public void Insert(string key, string json)
		{
			Change(entries => entries[key] = json);
		}

		public string Get(string key)
		{
			lock (inMemory)
			{
				string json;
				if (!Read().TryGetValue(key, out json))
				{
					throw new KeyNotFoundException("The key " + key + " is not in the cache.");
				}
				return json;
			}
		}

		public void Invalidate(string key)
		{
			Change(entries => entries.Remove(key));
		}

		void Change(System.Action<Dictionary<string, string>> change)
		{
			lock (inMemory)
			{
				var entries = Read();
				change(entries);
				if (fileName != null)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
					File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries));
				}
			}
		}

		Dictionary<string, string> Read()
		{
			if (fileName == null)
			{
				return inMemory;
			}
			return File.Exists(FilePath)
				? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}
	}
}
