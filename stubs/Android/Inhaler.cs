// Stand-in for a Pelralor inhaler (a device): it answers the phone's commands over the UART service.
// Message: [0x41, crc, directive, payload length, payload...], crc = CRC-8 (polynomial 0xD5) of the bytes from index 2.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AndroidStandIn
{
	public sealed class Inhaler
	{
		const byte Prefix = 0x41;
		const byte SetUserName = 2, SetDateTime = 3, LatestEvents = 7, EventHistory = 8;

		public string Name { get; set; }

		public string Address { get; set; }

		public List<InhalerRecord> Records { get; set; } = new List<InhalerRecord>();

		/// <summary>What its clock was last set to; null until the phone sets it.</summary>
		public DateTime? Clock { get; private set; }

		/// <summary>The reply to a command, or null when it gives none.</summary>
		internal byte[] Answer(byte[] command)
		{
			var directive = command.Length > 2 ? command[2] : (byte)0;
			var checksumRight = command.Length > 2 && Crc8(command.Skip(2)) == command[1];
			var wellFormed = command.Length >= 4 && command[0] == Prefix && command[3] == command.Length - 4
				&& new[] { SetUserName, SetDateTime, LatestEvents, EventHistory }.Contains(directive);
			if (directive == LatestEvents || directive == EventHistory)
			{
				if (!checksumRight || !wellFormed)
				{
					return null;
				}
				return directive == EventHistory ? History() : Latest(command[4]);
			}
			byte status = !checksumRight ? (byte)0x02 : !wellFormed ? (byte)0x01 : (byte)0;
			var payload = command.Skip(4).ToArray();
			if (status == 0 && directive == SetUserName)
			{
				Name = Encoding.ASCII.GetString(payload);
			}
			else if (status == 0 && directive == SetDateTime)
			{
				Clock = new DateTime(2000 + payload[0], payload[1], payload[2], payload[3], payload[4], payload[5]);
			}
			return Message(directive, new byte[] { 0, status });
		}

		byte[] History()
		{
			var count = Records.Count;
			return Message(EventHistory, new[] { (byte)(count >> 8), (byte)count, (byte)(count >> 8), (byte)count });
		}

		byte[] Latest(int wanted)
		{
			var first = Math.Max(0, Records.Count - wanted);
			return Enumerable.Range(first, Records.Count - first)
				.SelectMany(index => Message(LatestEvents, Records[index].Payload(index + 1)))
				.ToArray();
		}

		static byte[] Message(byte directive, byte[] payload)
		{
			var message = new byte[] { Prefix, 0, directive, (byte)payload.Length }.Concat(payload).ToArray();
			message[1] = Crc8(message.Skip(2));
			return message;
		}

		internal static byte Crc8(IEnumerable<byte> bytes)
		{
			byte crc = 0;
			foreach (var value in bytes)
			{
				crc ^= value;
				for (var bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x80) != 0 ? (byte)((crc << 1) ^ 0xD5) : (byte)(crc << 1);
				}
			}
			return crc;
		}

		public override string ToString()
		{
			var clock = Clock.HasValue ? Clock.Value.ToString("yyyy-MM-dd HH:mm:ss") : "not set";
			return $"\"{Name}\" {Address} clock {clock}, {Records.Count} records";
		}
	}

	public sealed class InhalerRecord
	{
		public int Colour { get; set; }
		public int ShakeSeconds { get; set; }
		public DateTime Start { get; set; }
		public int Score { get; set; }
		public List<Breath> Breaths { get; set; } = new List<Breath>();

		/// <summary>The record's payload: number, colour, shake, start, breaths, score, then four bytes a breath.</summary>
		internal byte[] Payload(int number)
		{
			var payload = new byte[16 + 4 * Breaths.Count];
			payload[1] = (byte)(number >> 8);
			payload[2] = (byte)number;
			payload[3] = (byte)(Colour & 0x0F);
			payload[6] = (byte)ShakeSeconds;
			new[] { Start.Year - 2000, Start.Month, Start.Day, Start.Hour, Start.Minute, Start.Second }
				.Select((part, index) => payload[7 + index] = (byte)part).ToList();
			payload[13] = (byte)Breaths.Count;
			payload[15] = (byte)Score;
			for (var index = 0; index < Breaths.Count; index++)
			{
				var breath = Breaths[index];
				payload[16 + 4 * index] = (byte)breath.Rate;
				payload[17 + 4 * index] = (byte)breath.Volume;
				payload[18 + 4 * index] = (byte)breath.Duration;
				payload[19 + 4 * index] = (byte)breath.SinceLast;
			}
			return payload;
		}
	}

	public sealed class Breath
	{
		public int Rate { get; set; }
		public int Volume { get; set; }
		public int Duration { get; set; }
		public int SinceLast { get; set; }
	}
}
