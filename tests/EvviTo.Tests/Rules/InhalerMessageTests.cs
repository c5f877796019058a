/*
 * Checks the inhaler wire format from both ends. Commands built by the message factory must pass
 * the response validator, and replies built with InhalerMessage are validated or parsed. A
 * multi-packet reply is reassembled before it is validated. All tests share one validator with the
 * real CRC calculator and build their own input.
 */
using System;
using System.Linq;
using EvviTo.Shared;
using Xunit;

namespace EvviTo.Tests.Rules
{
    public class InhalerMessageTests
    {
        readonly BluetoothResponseValidator validator = new BluetoothResponseValidator(new Crc8ChecksumCalculator());

        [Theory]
        [InlineData(BluetoothCommandDirective.SetUserName)]
        [InlineData(BluetoothCommandDirective.SetDateTime)]
        [InlineData(BluetoothCommandDirective.RetrieveEventHistory)]
        [InlineData(BluetoothCommandDirective.RetrieveLatestEvents)]
        public void EachCommandIsAValidMessageUntilAByteChanges(BluetoothCommandDirective directive)
        {
            var factory = new BluetoothDeviceMessageFactory(new Crc8ChecksumCalculator(), new FixedClock());
            // Picks the factory call that matches the directive; the latest-events command asks
            // for three events.
            var command = directive == BluetoothCommandDirective.SetUserName ? factory.GetSetNameCommandMessage(new EvviToDevice("Adam"))
                : directive == BluetoothCommandDirective.SetDateTime ? factory.GetSetDateTimeCommandMessage()
                : directive == BluetoothCommandDirective.RetrieveEventHistory ? factory.GetRetrieveEventHistoryCommand()
                : factory.GetLatestEventsCommand(3);

            Assert.Equal((byte)directive, command[2]);
            // The validator accepts commands because commands and replies share one framing and
            // checksum.
            Assert.True(validator.ValidateCommandResponse(command));
            // Flipping one bit of the last byte, which lies inside the checksummed range, must
            // turn the same message into an error.
            command[command.Length - 1] ^= 0x40;
            Assert.Throws<InvalidDeviceResponseException>(() => validator.ValidateCommandResponse(command));
        }

        [Theory]
        [InlineData(0x02, InvalidMessageReceivedReasonCode.InvalidChecksum)]
        [InlineData(0x01, InvalidMessageReceivedReasonCode.InvalidPacket)]
        public void TheInhalersStatusSaysWhatWasWrongWithTheCommand(byte status, InvalidMessageReceivedReasonCode reason)
        {
            // A reply with directive 2 and payload [0, status]; the status byte values 0x02 and
            // 0x01 must map to the reason codes given in the cases.
            var reply = InhalerMessage.Build(2, 0, status);

            var error = Assert.Throws<InvalidMessageReceivedByDeviceException>(() => validator.ValidateCommandResponse(reply));
            Assert.Equal(reason, error.ReasonCode);
        }

        [Fact]
        public void AReplyWithoutThePrefixIsInvalid()
        {
            var reply = InhalerMessage.Build(2, 0, 0);
            // Only the marker byte changes, and it lies outside the checksummed range, so the
            // failure can only come from the prefix check.
            reply[0] = 0x42;

            Assert.Throws<InvalidDeviceResponseException>(() => validator.ValidateCommandResponse(reply));
        }

        [Fact]
        public void AnEventMessageIsCompleteOnlyWhenEveryEventHasArrived()
        {
            // Two 28-byte records make 56 bytes, which the loop sends as packets of 20, 20 and 16
            // bytes.
            var reply = InhalerMessage.Record().Concat(InhalerMessage.Record()).ToArray();
            // The message expects two events, so it can only be complete after the last packet
            // arrives.
            var message = new BluetoothLeMessage(2);

            for (var start = 0; start < reply.Length; start += 20)
            {
                // Checked before each packet, so the message must stay incomplete until the third
                // packet is added.
                Assert.False(message.IsMessageComplete);
                message.AddPacket(reply.Skip(start).Take(20).ToArray());
            }
            Assert.True(message.IsMessageComplete);
            Assert.True(validator.ValidateCommandResponse(message.Message));
        }

        [Fact]
        public void TheParserReadsTheHistoryAndARecord()
        {
            var parser = new DeviceResponseParser(new DateTimeToByteArrayConverter());

            // Payload bytes 0x01, 0x02 read big-endian give 258, and 0x00, 0x07 give 7 stored
            // events.
            var history = parser.ParseDeviceEventHistory(InhalerMessage.Build(8, 0x01, 0x02, 0x00, 0x07));
            var record = parser.ParseLatestEvent(InhalerMessage.Record());

            Assert.Equal(258, history.LatestEventNumber);
            Assert.Equal(7, history.NumberOfEventsStoredInDevice);
            // 261 likewise comes from the record's payload bytes 0x01, 0x05.
            Assert.Equal(261, record.InhalerRecordId);
            Assert.Equal("Green", record.LightColour);
            Assert.Equal(4, record.ShakeDuration);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 5), record.EventStartTimestamp);
            Assert.Equal(85, record.InhalationScore);
            // The breath indexes 1 and 2 do not appear in the payload, so the parser numbers
            // breaths by their order.
            Assert.Equal(new[] { "1 30 40 2 0", "2 31 41 3 1" }, record.Breathes.Select(breath =>
                $"{breath.BreatheIndex} {breath.InhalationRate} {breath.AverageVolume} {breath.DurationOfBreath} {breath.TimeSinceLastBreath}"));
        }
    }
}
