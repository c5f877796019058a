/*
 * Raised when the API fails to return paired devices. The API error is kept as the inner
 * exception.
 */
using System;

namespace EvviTo.Shared
{
    public class UnableToRetrievePairedDevicesException : Exception
    {
        public UnableToRetrievePairedDevicesException(string message, Exception innerException)
            : base(message, innerException) {}
    }
}
