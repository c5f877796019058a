/*
 * Fixed values for the layout of device response messages: the prefix byte, where each header
 * field sits, header and payload lengths, and the directive numbers that identify reply types.
 */
namespace EvviTo.Shared
{
    public class BluetoothMessageConstants
    {
        public const byte messagePrefix = 0x41;

        /// <summary>
        /// The prefix, checksum, directive and payload-size bytes come before the payload, so a
        /// message is 4 bytes plus its payload size.
        /// </summary>
        public const int fixedCommandDescriptionLength = 4;
        public const int fixedDateTimeLength = 6;
        public const int singleIntCommandLength = 1;

        public const int messagePrefixPosition = 0;
        public const int messageChecksumPosition = 1;
        public const int messageCommandDirectivePosition = 2;
        public const int messagePayloadSizePosition = 3;
        public const int messagePayloadStartingPosition = 4;

        public const int latestEventDirective = 7;
        public const int getNumberOfEventsDirective = 8;
    }
}
