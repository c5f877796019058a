/*
 * Collects Bluetooth LE packets into one growing byte buffer and reports when a whole message has
 * arrived. A frame is a four-byte header, whose last byte gives the payload length, followed by
 * that payload. Byte 2 holds a directive. When NumberOfEvents is above zero and the directive is
 * the event directive, completion walks frame by frame until that many frames are fully present.
 * Otherwise the buffer must be exactly one header plus its payload.
 */
namespace EvviTo.Shared {
	using System;
	using System.Linq;

	public class BluetoothLeMessage {
		private const int MessageHeaderSize = 4;
		private const int DirectivePosition = 2;
		private const int EventDirective = 7;
		
		public BluetoothLeMessage () {
			Message = new byte[0];
			NumberOfEvents = 0;
		}
		
		public BluetoothLeMessage (int numberOfEvents) {
			Message = new byte[0];
			NumberOfEvents = numberOfEvents;
		}

		public int NumberOfEvents {
			get;
			private set;
		}

		public bool IsMessageComplete {
			get {
				return IsAllOfMessageAvailable();
			}
		}

		private bool IsAllOfMessageAvailable() {
			if (IsEventMessage()) {
				return IsAllOfEventMessageAvailable(1, 0);
			} else {
				return IsAllOfNoEventMessageAvailable();
			}
		}

		private bool IsAllOfNoEventMessageAvailable() {
			if (Message == null || Message.Length < MessageHeaderSize)
				return false;
				
			// For example, a header ending in 5 is complete only at exactly 9 bytes; at 8 or 10
			// bytes this returns false.
			var expectedPayloadSize = Convert.ToInt32(Message[MessageHeaderSize - 1]);
			return (MessageHeaderSize + expectedPayloadSize) == Message.Length;
		}

		/// <summary>
		/// Recursive walk over frames, with currentEvent counted from 1 and
		/// currentPositionInMessage at the start of the current frame.
		/// </summary>
		private bool IsAllOfEventMessageAvailable(int currentEvent, int currentPositionInMessage) {
			if (!IsDirectiveAvailable())
				return false;
			if (!IsEventDirective())
				return IsAllOfNoEventMessageAvailable();
			if (!IsPayloadAvailable(currentPositionInMessage))
				return false;
			// For example, a frame at position 0 whose header ends in 3 has size 7, so the next
			// frame is checked from position 7.
			var expectedPayloadSize = Convert.ToInt32(Message[currentPositionInMessage + MessageHeaderSize - 1]);
			var expectedEventSize = MessageHeaderSize + expectedPayloadSize;
			if (!IsTheCurrentEventComplete(currentPositionInMessage, expectedEventSize))
				return false;
			// The check is >=, so bytes beyond the last expected frame still count as complete.
			if (currentEvent == NumberOfEvents)
				return true;
			return IsAllOfEventMessageAvailable(currentEvent + 1, currentPositionInMessage + expectedEventSize);
		}

		private bool IsTheCurrentEventComplete(int currentPositionInMessage, int expectedEventSize) {
			return Message.Length >= expectedEventSize + currentPositionInMessage;
		}

		private bool IsEventDirective() {
			// Reads index 2 of the whole buffer, not of the current frame.
			return Convert.ToInt32(Message[DirectivePosition]) == EventDirective;
		}

		private bool IsDirectiveAvailable() {
			return Message.Length >= DirectivePosition + 1;
		}

		private bool IsPayloadAvailable(int currentPositionInMessage) {
			return Message.Length >= currentPositionInMessage + MessageHeaderSize;
		}

		private bool IsEventMessage() {
			return NumberOfEvents > 0;
		}

		public byte[] Message {
			get;
			private set;
		}

		public void AddPacket(byte[] packet) {
			// Each packet is appended after the earlier ones into a new array.
			Message = Message.Concat(packet).ToArray();
		}
	}
}
