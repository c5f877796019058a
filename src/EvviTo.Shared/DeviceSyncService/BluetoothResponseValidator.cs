/*
 * Checks a raw device response before it is parsed and throws on any fault.
 * ValidateCommandResponse chooses the path. A latest-event reply may hold several messages back to
 * back, so it is split using each header's payload size and every piece is checked in turn; other
 * replies are checked as one message. Each message must start with the prefix byte and carry a
 * checksum equal to the calculator's result over the bytes after the checksum field. Replies other
 * than event and event-count replies also carry a status byte whose bits report that the device
 * rejected what it was sent.
 */
using System.Linq;

namespace EvviTo.Shared
{
    public class BluetoothResponseValidator : IBluetoothResponseValidator
    {
        IChecksumCalculator checksumCalculator;

        public BluetoothResponseValidator(IChecksumCalculator checksumCalculator)
        {
            this.checksumCalculator = checksumCalculator;
        }

        /// <summary>
        /// On the shown paths this returns true or throws; it never returns false. Any other
        /// exception, such as an index error from a message shorter than its header or a null
        /// response, is wrapped in InvalidDeviceResponseException along with a listing of the
        /// bytes. The two validation exceptions pass through unchanged.
        /// </summary>
        public bool ValidateCommandResponse (byte[] commandResponse)
        {
            try
            {
                if (IsEventCommand(commandResponse))
                {
                    return ValidateEventCommandReponse(commandResponse);
                }

                return ValidateSingleCommandResponse(commandResponse);
            }
            catch (System.Exception exceptionCaught)
            {
                if ((exceptionCaught is InvalidDeviceResponseException) ||
                    (exceptionCaught is InvalidMessageReceivedByDeviceException))
                {
                    throw;
                }

                throw new InvalidDeviceResponseException(GetGeneralErrorMessage(commandResponse), exceptionCaught);
            }
        }

        /// <summary>
        /// Checks the first message and stops if it fills the remaining bytes. Otherwise it drops
        /// that message and repeats on the rest. Example: two messages with payload size 6 in 20
        /// bytes are checked as bytes 0–9 and then 10–19. If a declared size is larger than the
        /// bytes left, the piece becomes the whole remainder, which ends the recursion.
        /// </summary>
        private bool ValidateEventCommandReponse(byte[] commandResponse)
        {
            byte[] eventResponse = GetNextEventResponseInResponse(commandResponse);

            if (ValidateSingleCommandResponse(eventResponse) == false)
            {
                return false;
            }

            if (commandResponse.Length == eventResponse.Length)
            {
                return true;
            }

            byte[] nextEventResponse = commandResponse.Skip(GetCommandLength(commandResponse)).ToArray();
            return ValidateEventCommandReponse(nextEventResponse);
        }

        private byte[] GetNextEventResponseInResponse(byte[] commandResponse)
        {
            return commandResponse.Take(GetCommandLength(commandResponse)).ToArray();
        }

        /// <summary>
        /// The length is the four header bytes plus the payload size read from byte 3, so a size of
        /// 6 gives 10.
        /// </summary>
        private int GetCommandLength(byte[] commandResponse)
        {
            int payloadSize = GetPayloadSize(commandResponse);
            return BluetoothMessageConstants.fixedCommandDescriptionLength + payloadSize;
        }

        private bool IsEventCommand(byte[] commandResponse)
        {
            return GetDirectiveFromResponse(commandResponse) == BluetoothMessageConstants.latestEventDirective;
        }

        private bool ValidateSingleCommandResponse(byte[] commandResponse)
        {
            ValidatePrefix(commandResponse);
            ValidateChecksum(commandResponse, GetChecksumInput(commandResponse));

            // Event and event-count replies carry no status byte, so only the other replies get
            // the two device-side checks.
            if (IsDirectiveWithNoValidityPacket(commandResponse) == false)
            {
                ValidateDeviceReceivedPacketMatchingChecksum(commandResponse);
                ValidateDeviceReceivedPacketWasValid(commandResponse);
            }

            return true;
        }

        private bool IsDirectiveWithNoValidityPacket(byte[] commandResponse)
        {
            return GetDirectiveFromResponse(commandResponse) == BluetoothMessageConstants.latestEventDirective ||
                   GetDirectiveFromResponse(commandResponse) == BluetoothMessageConstants.getNumberOfEventsDirective;
        }

        private int GetDirectiveFromResponse(byte[] commandResponse)
        {
            return System.Convert.ToInt32(commandResponse[BluetoothMessageConstants.messageCommandDirectivePosition]);
        }

        private int GetPayloadSize(byte[] commandResponse)
        {
            return System.Convert.ToInt32(commandResponse[BluetoothMessageConstants.messagePayloadSizePosition]);
        }

        private string GetGeneralErrorMessage(byte[] commandResponse)
        {
            // Null is handled here because the wrapped failure may itself come from a null
            // response.
            string responseDescription = (commandResponse == null) ? "null" : commandResponse.ToOutputString();

            return "Error encountered when processing response: " + responseDescription;
        }

        private void ValidatePrefix(byte[] commandResponse)
        {
            if (commandResponse[BluetoothMessageConstants.messagePrefixPosition] != BluetoothMessageConstants.messagePrefix)
            {
                ThrowInvalidDeviceResponseException("Invalid command prefix in response: ", commandResponse);
            }
        }

        private void ValidateChecksum(byte[] commandReponse, byte[] checksumInput)
        {
            byte calculatedChecksum = checksumCalculator.CalculateChecksum(checksumInput);

            if (commandReponse[BluetoothMessageConstants.messageChecksumPosition] != calculatedChecksum)
            {
                ThrowInvalidDeviceResponseException("Invalid checksum in response: ", commandReponse);
            }
        }

        private void ValidateDeviceReceivedPacketMatchingChecksum(byte[] commandResponse)
        {
            if (IsBitSet(commandResponse, 2))
            {
                ThrowInvalidMessageReceivedByDeviceException(commandResponse, InvalidMessageReceivedReasonCode.InvalidChecksum);
            }
        }

        private void ValidateDeviceReceivedPacketWasValid(byte[] commandResponse)
        {
            if (IsBitSet(commandResponse, 1))
            {
                ThrowInvalidMessageReceivedByDeviceException(commandResponse, InvalidMessageReceivedReasonCode.InvalidPacket);
            }
        }

        /// <summary>
        /// Status flags are read from byte 5. Bit 2 (mask 2) flags a bad checksum and bit 1 (mask
        /// 1) a bad packet. The checksum bit is tested first, so when both are set the reason is
        /// InvalidChecksum.
        /// </summary>
        private static bool IsBitSet(byte[] commandResponse, int bitNumber)
        {
            return commandResponse[5].GetBit(bitNumber);
        }

        private byte[] GetChecksumInput(byte[] response)
        {
            int startingPosition = BluetoothMessageConstants.messageChecksumPosition + 1;
            // Takes every byte from index 2 to the end, which covers the directive, size and
            // payload. For a 10-byte message that is 8 bytes.
            return response.Skip(startingPosition).Take(response.Length - startingPosition).ToArray();
        }

        private void ThrowInvalidDeviceResponseException(string messagePrefix, byte[] response)
        {
            string description = response.ToOutputString();

            throw new InvalidDeviceResponseException(messagePrefix + description);
        }

        /// <summary>
        /// The reason code records which status bit was set.
        /// </summary>
        private void ThrowInvalidMessageReceivedByDeviceException(byte[] response, InvalidMessageReceivedReasonCode reason)
        {
            string description = response.ToOutputString();

            throw new InvalidMessageReceivedByDeviceException("The packet received by device was invalid: " + description, reason);
        }
    }
}
