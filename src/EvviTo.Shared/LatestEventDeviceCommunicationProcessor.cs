/*
 * Collects inhaler events from one or more device responses and publishes them once as a list.
 * GetCommandMessage records how many events are expected and builds the command. Initialise
 * creates a new AsyncSubject and an empty list. The receive action splits each response into
 * header-plus-payload frames, parses each frame with the response parser and appends the results.
 * When the accumulated count equals the expected count, the list is emitted and the subject
 * completes. The error actions fail the subject instead. Because events accumulate across calls, a
 * request split over several responses completes after the response that brings the count to the
 * expected number.
 */
namespace EvviTo.Shared {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Exceptions;
	using System.Reactive.Subjects;

	public class LatestEventDeviceCommunicationProcessor {
		private const int MessageHeaderSize = 4;
		private AsyncSubject<List<InhalerEvent>> latestEventSubject;
		private readonly IBluetoothDeviceMessageFactory messageFactory;
		private readonly IDeviceResponseParser responseParser;
		/// <summary>
		/// Kept across responses until Initialise or InitialiseWhenError replaces it.
		/// </summary>
		private List<InhalerEvent> retrievedEvents;
		/// <summary>
		/// Set by GetCommandMessage, so it must run before responses arrive.
		/// </summary>
		private int numberOfExpectedEvents;

		public LatestEventDeviceCommunicationProcessor(
				IBluetoothDeviceMessageFactory messageFactory,
				IDeviceResponseParser responseParser) {
			this.responseParser = responseParser;
			this.messageFactory = messageFactory;
			PublishDeviceErrorAction = OnDeviceError;
			ProcessLatestEventsReceivedAction = OnEventsReceived;
			PublishDeviceExceptionAction = OnDeviceException;
		}

		private void OnDeviceException(Exception ex) {
			latestEventSubject.OnError(ex);
		}

		private void OnEventsReceived(byte[] response) {
			try {
				GetEventsFromResponse(response);
				PublishReceivedEventsWhenReadyForConsumption();
			} catch (Exception ex) {
				// Events parsed before the failure stay in the list.
				latestEventSubject.OnError(new BluetoothDeviceException(ExceptionMessages.ErrorProcessingLatestDeviceEventsResponse, ex));
			}
		}

		private void GetEventsFromResponse(byte[] response) {
			// Each frame's length is four plus the payload size read from the frame's own header.
			// For example, two frames with 3-byte payloads sit at positions 0 and 7, and the loop
			// stops at 14.
			for (var currentPositionInResponse = 0; IsThereAnEventToProcess(response, currentPositionInResponse); currentPositionInResponse += GetEventLength(response, currentPositionInResponse)) {
				var inhalerEvent = responseParser.ParseLatestEvent(GetNextEventResponse(response, currentPositionInResponse));
				retrievedEvents.Add(inhalerEvent);
			}
		}

		private bool IsThereAnEventToProcess(byte[] response, int positionInResponse) {
			// Needs at least two bytes left, so a single trailing byte is never parsed.
			return positionInResponse < response.Length - 1;
		}

		private byte[] GetNextEventResponse(byte[] response, int positionInResponse) {
			// Take returns fewer bytes if the frame runs past the end of the response.
			return response.Skip(positionInResponse).Take(GetEventLength(response, positionInResponse)).ToArray();
		}

		private int GetEventLength(byte[] response, int positionInResponse) {
			return MessageHeaderSize + GetPayloadSize(response, positionInResponse);
		}

		private int GetPayloadSize(byte[] response, int positionInReponse) {
			return Convert.ToInt32(response[positionInReponse + BluetoothMessageConstants.messagePayloadSizePosition]);
		}

		private void PublishReceivedEventsWhenReadyForConsumption() {
			// Publishes only on exact equality, so a partial batch waits for more responses.
			if (retrievedEvents.Count == numberOfExpectedEvents) {
				latestEventSubject.OnNext(retrievedEvents);
				latestEventSubject.OnCompleted();
			}
		}

		private void OnDeviceError(string errorMessage) {
			latestEventSubject.OnError(new BluetoothDeviceException(errorMessage));
		}

		public IObservable<List<InhalerEvent>> LatestEventsObservable {
			get {
				return latestEventSubject;
			}
		}

		public Action<string> PublishDeviceErrorAction {
			get;
			private set;
		}

		public Action<Exception> PublishDeviceExceptionAction {
			get;
			private set;
		}

		public Action<byte[]> ProcessLatestEventsReceivedAction {
			get;
			private set;
		}

		public void Initialise() {
			latestEventSubject = new AsyncSubject<List<InhalerEvent>>();
			retrievedEvents = new List<InhalerEvent>();
		}

		/// <summary>
		/// Resets only the list; the subject and expected count stay, so existing subscribers keep
		/// waiting on a retried request.
		/// </summary>
		public void InitialiseWhenError() {
			retrievedEvents = new List<InhalerEvent>();
		}

		/// <returns>The message that must be written to the device to initiate Latest Event retrieval</returns>
		public byte[] GetCommandMessage(int numberOfEventsToRetrieve) {
			numberOfExpectedEvents = numberOfEventsToRetrieve;
			return messageFactory.GetLatestEventsCommand(numberOfEventsToRetrieve);
		}
	}
}
