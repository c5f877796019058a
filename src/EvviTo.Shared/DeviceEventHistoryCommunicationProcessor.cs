/*
 * Turns a device's event-history response into a single observable result. Callers call Initialise
 * to create a fresh AsyncSubject before reading LatestEventHistoryObservable, and write
 * GetCommandMessage's bytes to the device. They hand the three actions to the Bluetooth layer: the
 * byte action parses the response and completes the subject, while the error and exception actions
 * fail it. Until Initialise runs the subject field is null, so the observable is null and any
 * action throws.
 */
namespace EvviTo.Shared {
	using System;
	using Exceptions;
	using System.Reactive.Subjects;

	public class DeviceEventHistoryCommunicationProcessor {
		private IDeviceResponseParser responseParser;
		private IBluetoothDeviceMessageFactory messageFactory;
		/// <summary>
		/// Replaced on every Initialise, so each request gets a subject that has not yet completed
		/// or failed.
		/// </summary>
		private AsyncSubject<DeviceEventHistory> eventHistorySubject;

		public DeviceEventHistoryCommunicationProcessor(IDeviceResponseParser responseParser,
		                                                IBluetoothDeviceMessageFactory messageFactory) {
			this.responseParser = responseParser;
			this.messageFactory = messageFactory;
			// The actions call methods that read the subject field, so they always act on the
			// subject from the latest Initialise.
			PublishDeviceErrorAction = OnDeviceError;
			ProcessLatestEventHistoryReceivedAction = OnHistoryReceived;
			PublishDeviceExceptionAction = OnDeviceException;
		}

		private void OnDeviceException(Exception ex) {
			eventHistorySubject.OnError(ex);
		}

		private void OnHistoryReceived(byte[] commandResponse) {
			try {
				var eventHistory = responseParser.ParseDeviceEventHistory(commandResponse);
				// An AsyncSubject delivers its value only when completed, so OnNext must precede
				// OnCompleted.
				eventHistorySubject.OnNext(eventHistory);
				eventHistorySubject.OnCompleted();
			} catch (Exception ex) {
				// Parser failures are wrapped with the original as the inner exception.
				eventHistorySubject.OnError(new BluetoothDeviceException(ExceptionMessages.ErrorProcessingLatestDeviceEventsResponse, ex));
			}
		}

		private void OnDeviceError(string errorMessage) {
			eventHistorySubject.OnError(new BluetoothDeviceException(errorMessage));
		}

		public void Initialise() {
			eventHistorySubject = new AsyncSubject<DeviceEventHistory>();
		}

		public IObservable<DeviceEventHistory> LatestEventHistoryObservable {
			get {
				return eventHistorySubject;
			}
		}

		public Action<string> PublishDeviceErrorAction {
			get;
			private set;
		}

		public Action<byte[]> ProcessLatestEventHistoryReceivedAction {
			get;
			private set;
		}

		public Action<Exception> PublishDeviceExceptionAction {
			get;
			private set;
		}

		/// <returns>The message that must be written to the device to initiate Event History retrieval</returns>
		public byte[] GetCommandMessage() {
			return messageFactory.GetRetrieveEventHistoryCommand();
		}
	}
}
