/*
 * Raised when a device's status byte says it rejected the message it was sent. ReasonCode records
 * whether the checksum bit or the packet bit was set.
 */
using System;

namespace EvviTo.Shared
{
    public class InvalidMessageReceivedByDeviceException : Exception
    {
        public InvalidMessageReceivedReasonCode ReasonCode { get; private set; }

        public InvalidMessageReceivedByDeviceException(string message, InvalidMessageReceivedReasonCode reason) :
            base (message)
        {
            this.ReasonCode = reason;
        }
    }
}
