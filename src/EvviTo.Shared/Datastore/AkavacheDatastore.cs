/*
 * Stores and reads objects by string key in Akavache's encrypted blob cache, turning the cache's
 * observables into tasks. Reads block until the value arrives.
 */
using System;
using System.Reactive;
using Akavache;
using System.Reactive.Threading.Tasks;

namespace EvviTo.Shared
{
    public class AkavacheDatastore : IDatastore
    {
        private readonly ISecureBlobCache secureCache;
        private readonly IBlobCache localMachineCache;
        private readonly IBlobCache inMemoryCache;

        public AkavacheDatastore()
        {
            secureCache = BlobCache.Secure;
            localMachineCache = BlobCache.LocalMachine;
            inMemoryCache = BlobCache.InMemory;
        }

        public void WriteSecureObject<T>(string key, T value)
        {
            secureCache.InsertObject(key, value).ToTask();
        }

        public T GetSecureObject<T>(string key)
        {
            T value;

            try
            {
                // Blocks on Result. Any failure, including a key that was never written, is caught
                // and returns default(T), which is null for classes and 0 for int.
                value = secureCache.GetObject<T>(key).ToTask().Result;
            }
            catch (Exception)
            {
                value = default(T);
            }

            return value;
        }

        public void ClearSecureObject(string key)
        {
            secureCache.InvalidateObject<Unit>(key).ToTask();
        }
    }
}
