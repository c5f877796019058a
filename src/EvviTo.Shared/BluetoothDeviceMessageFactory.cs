using System;
using System.Linq;
using System.Text;

namespace EvviTo.Shared
{
    public class BluetoothDeviceMessageFactory : IBluetoothDeviceMessageFactory
    {
        private readonly IChecksumCalculator checksumCalculator;
        private byte[] message;
        private readonly IDateTimeToByteArrayConverter dateTimeConverter;

        public BluetoothDeviceMessageFactory(IChecksumCalculator checksumCalculator, IDateTimeToByteArrayConverter dateTimeConverter)
        {
            this.dateTimeConverter = dateTimeConverter;
            this.checksumCalculator = checksumCalculator;
        }

        public byte[] GetSetDateTimeCommandMessage()
        {
            message = new byte[10];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.SetDateTime);
            SetPayloadSize(6);
            SetPayloadWithDateTime();
            SetChecksum();

            return message;
        }

        public byte[] GetSetNameCommandMessage(EvviToDevice testDevice)
        {
            message = new byte[4 + testDevice.Name.Length];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.SetUserName);
            SetPayloadSize(testDevice.Name.Length);
            SetPayloadAsAscii(testDevice.Name);
            SetChecksum();

            return message;
        }

        public byte[] GetRetrieveEventHistoryCommand()
        {
            message = new byte[4];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.RetrieveEventHistory);
            SetPayloadSize(0);
            SetChecksum();

            return message;
        }

        public byte[] GetLatestEventsCommand(int numberOfEventsToRetrieve)
        {
            message = new byte[5];
            SetMessagePrefix();
            SetCommandDirective(BluetoothCommandDirective.RetrieveLatestEvents);
            SetPayloadSize(1);
            SetPayloadWithInt(numberOfEventsToRetrieve);
            SetChecksum();

            return message;
        }

        private void SetChecksum()
        {
            message[1] = checksumCalculator.CalculateChecksum(GetChecksumInput());
        }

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
            byte numberOfEventsAsByte = Convert.ToByte(numberOfEventsToRetrieve);
            SetPayload(new byte[] { numberOfEventsAsByte });
        }

        private void SetPayload(byte[] payloadAsBytes)
        {
            Array.Copy(payloadAsBytes, 0, message, 4, payloadAsBytes.Length);
        }

        private void SetPayloadSize(int size)
        {
            message[3] = Convert.ToByte(size);
        }

        private void SetCommandDirective(BluetoothCommandDirective directive)
        {
            message[2] = (byte)directive;
        }

        private void SetMessagePrefix()
        {
            message[0] = 65;
        }
    }
}
