/*
 * Raised when a device response fails the local checks. The second constructor keeps the
 * underlying exception as the cause.
 */
using System;

namespace EvviTo.Shared
{
    public class InvalidDeviceResponseException : Exception
    {
        public InvalidDeviceResponseException(string message) : base(message) {}

        public InvalidDeviceResponseException(string message, Exception cause) : base(message, cause) {}
    }
}
