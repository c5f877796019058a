/*
 * Names the keys under which the current user and the locally paired devices are stored.
 */
namespace EvviTo.Shared
{
    public class DatastoreKeys
    {
        public const string CurrentUser = "CurrentUser";
		public const string LocalPairedDevices = "LocalPairedDevices";
	}
}
