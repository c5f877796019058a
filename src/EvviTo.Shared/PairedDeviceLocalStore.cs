/*
 * Reads and writes the paired-device list in the secure local datastore, keeping a separate entry
 * for each signed-in user.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using Akavache;
using ReactiveUI;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class PairedDeviceLocalStore : IPairedDeviceLocalStore
    {
        private readonly IDatastore localDatastore;
        private readonly IAuthenticationService authenticationService;

        public PairedDeviceLocalStore(IDatastore localDatastore, IAuthenticationService authenticationService)
        {
            this.authenticationService = authenticationService;
            this.localDatastore = localDatastore;
        }

        string LocallyStoredKey
        {
            get
            {
                // Rebuilt on every access from the prefix and the authenticated user's email, so
                // AuthenticatedUser must be set before either method is called, and switching
                // users switches entries.
                return DatastoreKeys.LocalPairedDevices + authenticationService.AuthenticatedUser.EmailAddress;   
            }
        }

        public List<PairedDevice> GetPairedDevices()
        {
            return localDatastore.GetSecureObject<List<PairedDevice>>(LocallyStoredKey);
        }

        public void StorePairedDevices(List<PairedDevice> pairedDevices)
        {
            localDatastore.WriteSecureObject(LocallyStoredKey, pairedDevices);
        }
    }
}
