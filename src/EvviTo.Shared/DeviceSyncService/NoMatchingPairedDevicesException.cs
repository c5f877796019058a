/*
 * An error for finding no paired device that matches the current one, plus the reasons a device
 * can give for rejecting a message.
 */
using System;

namespace EvviTo.Shared
{
    public class NoMatchingPairedDevicesException : Exception
    {
        public NoMatchingPairedDevicesException() {}
    }

    public enum InvalidMessageReceivedReasonCode
    {
        InvalidChecksum,
        InvalidPacket
    }
}
