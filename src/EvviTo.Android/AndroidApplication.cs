/*
 * Declares a marker attribute, a static class whose static constructor throws with the SQLite blob
 * cache type name, and a start/stop Bluetooth LE scanning contract.
 */
using System;
using Akavache.Sqlite3;
using EvviTo.Shared;

namespace EvviTo.Android {
	
	[Preserve]
	public static class LinkerPreserve {
		static LinkerPreserve () {
			throw new Exception (typeof(SQLitePersistentBlobCache).FullName);
		}
	}

	public class PreserveAttribute : Attribute {

	}

	public interface IBluetoothLeScanner {
		IObservable<EvviToDevice> StartScanning ();
		void StopScanning ();
	}
}
