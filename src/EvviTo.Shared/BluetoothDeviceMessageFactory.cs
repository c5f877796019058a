/*
 * Builds command frames for the Bluetooth device. Each public method allocates a new array in the
 * shared message field, sized as the fixed command description plus the payload. It then writes
 * the prefix byte, the command directive, a one-byte payload length, the payload, and finally a
 * checksum. Because every helper writes into message, a frame must be fully built before another
 * public method starts. SetChecksum has to run last so the checksum covers the finished payload.
 */
using System;
using System.Linq;
using System.Text;

namespace EvviTo.Shared
{
    public class BluetoothDeviceMessageFactory : IBluetoothDeviceMessageFactory
    {
        private readonly IChecksumCalculator checksumCalculator;
        /// <summary>
        /// Scratch buffer for the frame being built; each public method replaces it and returns the
        /// same array it filled.
        /// </summary>
        private byte[] message;
        private readonly IDateTimeToByteArrayConverter dateTimeConverter;

        public BluetoothDeviceMessageFactory(IChecksumCalculator checksumCalculator, IDateTimeToByteArrayConverter dateTimeConverter)
        {
            this.dateTimeConverter = dateTimeConverter;
            this.checksumCalculator = checksumCalculator;
        }

        public byte[] GetSetDateTimeCommandMessage()
        {
            message = new byte[BluetoothMessageConstants.fixedCommandDescriptionLength + BluetoothMessageConstants.fixedDateTimeLength];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.SetDateTime);
            SetPayloadSize(BluetoothMessageConstants.fixedDateTimeLength);
            SetPayloadWithDateTime();
            SetChecksum();

            return message;
        }

        public byte[] GetSetNameCommandMessage(EvviToDevice device)
        {
            // Sizing by character count matches the byte count because Encoding.ASCII yields one
            // byte per character; a name longer than 255 characters makes SetPayloadSize throw
            // OverflowException.
            message = new byte[BluetoothMessageConstants.fixedCommandDescriptionLength + device.Name.Length];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.SetUserName);
            SetPayloadSize(device.Name.Length);
            SetPayloadAsAscii(device.Name);
            SetChecksum();

            return message;
        }

        public byte[] GetRetrieveEventHistoryCommand()
        {
            message = new byte[BluetoothMessageConstants.fixedCommandDescriptionLength];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.RetrieveEventHistory);
            SetPayloadSize(0);
            SetChecksum();

            return message;
        }

        public byte[] GetLatestEventsCommand(int numberOfEventsToRetrieve)
        {
            message = new byte[BluetoothMessageConstants.fixedCommandDescriptionLength + BluetoothMessageConstants.singleIntCommandLength];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.RetrieveLatestEvents);
            SetPayloadSize(BluetoothMessageConstants.singleIntCommandLength);
            SetPayloadWithInt(numberOfEventsToRetrieve);
            SetChecksum();

            return message;
        }

        private void SetChecksum()
        {
            message[BluetoothMessageConstants.messageChecksumPosition] = checksumCalculator.CalculateChecksum(GetChecksumInput());
        }

        /// <summary>
        /// Returns every byte from index 2 to the end; for an 8-byte frame that is indices 2
        /// through 7, six bytes.
        /// </summary>
        private byte[] GetChecksumInput()
        {
            return message.Skip(2).Take(message.Length - 2).ToArray();
        }

        void SetPayloadWithDateTime()
        {
            byte[] currentDateTime = dateTimeConverter.GetCurrentDateTime();
            SetPayload(currentDateTime);
        }

        private void SetPayloadAsAscii(string payload)
        {
            byte[] payloadAsBytes = Encoding.ASCII.GetBytes(payload);
            SetPayload(payloadAsBytes);
        }

        private void SetPayloadWithInt(int numberOfEventsToRetrieve)
        {
            // Convert.ToByte throws OverflowException for counts outside 0 to 255, so at most 255
            // events can be requested.
            byte numberOfEventsAsByte = Convert.ToByte(numberOfEventsToRetrieve);
            SetPayload(new byte[] { numberOfEventsAsByte });
        }

        private void SetPayload(byte[] payloadAsBytes)
        {
            // Writes at the fixed payload start; Array.Copy throws if the payload would run past
            // the end of message, which the size-based allocation in each public method prevents.
            Array.Copy(payloadAsBytes, 0, message, BluetoothMessageConstants.messagePayloadStartingPosition, payloadAsBytes.Length);
        }

        private void SetPayloadSize(int size)
        {
            message[BluetoothMessageConstants.messagePayloadSizePosition] = Convert.ToByte(size);
        }

        private void SetCommandDirective(BluetoothCommandDirective directive)
        {
            message[BluetoothMessageConstants.messageCommandDirectivePosition] = (byte)directive;
        }

        private void SetMessagePrefix()
        {
            message[BluetoothMessageConstants.messagePrefixPosition] = BluetoothMessageConstants.messagePrefix;
        }
    }
}
