/*
 * Where stored data is kept: on the device or on a server.
 */
namespace EvviTo.Shared {
	public enum StorageLocation { Local, Server }
}
