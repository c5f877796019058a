/*
 * Converts between DateTime values and the byte form that devices use.
 */
using System;

namespace EvviTo.Shared {
	public interface IDateTimeToByteArrayConverter {
		byte [] GetCurrentDateTime();
		DateTime GetDateTime (byte[] dateTimeInBytes);
	}
}
