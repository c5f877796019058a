/*
 * Parses raw device replies into an event history or a single event.
 */
namespace EvviTo.Shared
{
	public interface IDeviceResponseParser {
		DeviceEventHistory ParseDeviceEventHistory(byte[] historyResponse);
		InhalerEvent ParseLatestEvent(byte[] commandResponse);
	}
}
