/*
 * Drives one GATT connection to the inhaler. It connects, finds the service matched by UART_GUID,
 * writes command bytes to the rx characteristic and collects the reply from notifications on tx.
 * Each public operation swaps in a fresh AsyncSubject or new processor delegates, and the Android
 * callbacks below then finish it, so operations must run one at a time: connect, then commands,
 * then disconnect. Shared fields hold the current command, its reply buffer, the write count and
 * the handlers for the reply, error and exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Android.Bluetooth;
using Java.Util;
using EvviTo.Shared;

namespace EvviTo.Android
{
	public class AndroidBluetoothGattCallback : BluetoothGattCallback {
		private UUID UART_GUID = UUID.FromString ("0003CDD0-0000-1000-8000-00805f9b0131");
		private UUID TX_GUID = UUID.FromString ("0003CDD1-0000-1000-8000-00805f9b0131");
		private UUID RX_GUID = UUID.FromString ("0003CDD2-0000-1000-8000-00805f9b0131");
		/// <summary>
		/// The standard client characteristic configuration descriptor. Writing its enable value
		/// turns on notifications for tx.
		/// </summary>
		private UUID CLIENT_UUID = UUID.FromString ("00002902-0000-1000-8000-00805F9B34FB");

		private readonly object syncLock = new object ();
		/// <summary>
		/// Replaced by connect, disconnect and SendCommand. As an AsyncSubject it gives its last
		/// value and completion to subscribers that arrive after a callback has already finished
		/// it.
		/// </summary>
		private AsyncSubject<Unit> bluetoothActionComplete = new AsyncSubject<Unit>();

		private bool isTxEnabled;
		private byte[] commandMessage;
		/// <summary>
		/// Counts writes of the current command, retries included. Each operation resets it to 0
		/// before its first write.
		/// </summary>
		private int timesCommandSent;
		private int numberOfEventsToRetrieve;
		
		private BluetoothGattCharacteristic rx;
		private BluetoothGattCharacteristic tx;
		private BluetoothGattService gattService;
		private BluetoothGatt gatt;
		/// <summary>
		/// Index of the directive byte in a command message. On a retry it is compared with
		/// RetrieveLatestEvents (7) to pick how the reply buffer is rebuilt.
		/// </summary>
		private const int DirectivePosition = 2;
		private const int EventDirective = (int)BluetoothCommandDirective.RetrieveLatestEvents;
		private BluetoothLeMessage latestMessage;
		/// <summary>
		/// Per-operation handlers set by SendCommand, GetDeviceEventHistory or GetLatestEvents and
		/// called from the write and notification callbacks.
		/// </summary>
		private Action<byte[]> processCommandResponseAction;
		private Action<string> publishCommandErrorMessageAction;
		private Action<Exception> publishCommandExceptionAction;
		private Action initialiseBeforeCommandAction;

		private readonly IBluetoothResponseValidator responseValidator;
		private readonly LatestEventDeviceCommunicationProcessor latestEventProcessor;
		private readonly DeviceEventHistoryCommunicationProcessor eventHistoryProcessor;
		private ConnectionStatus bluetoothConnectionStatus;

		public AndroidBluetoothGattCallback (IBluetoothResponseValidator responseValidator, LatestEventDeviceCommunicationProcessor latestEventProcessor, 
			DeviceEventHistoryCommunicationProcessor eventHistoryProcessor) {
			this.eventHistoryProcessor = eventHistoryProcessor;
			this.latestEventProcessor = latestEventProcessor;
			this.responseValidator = responseValidator;
		}

		private ConnectionStatus BluetoothConnectionStatus {
			get {
				lock (syncLock) {
					return bluetoothConnectionStatus;
				}
			}
			set {
				lock(syncLock) {
					bluetoothConnectionStatus = value;
				}
			}
		}

		public IObservable<Unit> ConnectToDevice(BluetoothDevice foundDevice) {
			bluetoothActionComplete = new AsyncSubject<Unit> ();
			BluetoothConnectionStatus = ConnectionStatus.Connecting;
			// autoConnect is false and this object receives the callbacks. The result arrives in
			// OnConnectionStateChange and then OnServicesDiscovered.
			gatt = foundDevice.ConnectGatt (EvviToApplication.MainApplicationContext, false, this);
			return bluetoothActionComplete;
		}

		public IObservable<Unit> Disconnect () {
			// With no gatt handle, the current subject is completed and returned, so the caller
			// sees completion at once.
			DisableTxNotifications ();
			if (gatt != null) {
				bluetoothActionComplete = new AsyncSubject<Unit> ();
				BluetoothConnectionStatus = ConnectionStatus.Disconnecting;
				gatt.Disconnect ();
			} else {
				bluetoothActionComplete.OnCompleted ();
			}
			return bluetoothActionComplete;
		}

		/// <summary>
		/// Needs rx, which is only set after service discovery. The returned observable completes
		/// once a complete reply passes validation.
		/// </summary>
		public IObservable<Unit> SendCommand(byte[] commandMessage) {
			timesCommandSent = 0;
			bluetoothActionComplete = new AsyncSubject<Unit>();
			this.commandMessage = commandMessage;
			processCommandResponseAction = OnCommandCompleted;
			publishCommandErrorMessageAction = (string errorMessage) => PublishErrorNotification(GetGattErrorMessage(commandMessage));
			publishCommandExceptionAction = (Exception error) => bluetoothActionComplete.OnError(error);
			initialiseBeforeCommandAction = () => {};
			latestMessage = new BluetoothLeMessage();
			SendCommandToDevice(commandMessage);

			return bluetoothActionComplete;
		}

		private void OnCommandCompleted(byte[] commandResponse) {
			PublishBluetoothActionCompleteNotification();
		}

		/// <summary>
		/// A false return from WriteCharacteristic goes to the error action without a retry. On
		/// success, the flow continues in OnCharacteristicWrite.
		/// </summary>
		private void SendCommandToDevice(byte[] commandMessage) {
			rx.SetValue (commandMessage);
			timesCommandSent++;
			if (!gatt.WriteCharacteristic (rx)) {
				publishCommandErrorMessageAction(GetGattErrorMessage(commandMessage));
			}
		}

		internal void RequestCommandResponse() {
			EnableTxNotifications ();
		}

		/// <summary>
		/// Results come through the processor's observable, not bluetoothActionComplete, so
		/// processor errors and exceptions also surface there.
		/// </summary>
		internal IObservable<DeviceEventHistory> GetDeviceEventHistory () {
			timesCommandSent = 0;
			eventHistoryProcessor.Initialise ();
			initialiseBeforeCommandAction = () => { };
			commandMessage = eventHistoryProcessor.GetCommandMessage ();
			processCommandResponseAction = eventHistoryProcessor.ProcessLatestEventHistoryReceivedAction;
			publishCommandErrorMessageAction = eventHistoryProcessor.PublishDeviceErrorAction;
			publishCommandExceptionAction = eventHistoryProcessor.PublishDeviceExceptionAction;
			latestMessage = new BluetoothLeMessage (); 
			SendCommandToDevice (commandMessage);
			return eventHistoryProcessor.LatestEventHistoryObservable;
		}

		/// <summary>
		/// The reply buffer is sized from numberOfEvents. Before any resend, InitialiseWhenError
		/// resets the processor.
		/// </summary>
		internal IObservable<List<InhalerEvent>> GetLatestEvents (int numberOfEvents) {
			timesCommandSent = 0;
			numberOfEventsToRetrieve = numberOfEvents;
			latestEventProcessor.Initialise ();
			initialiseBeforeCommandAction = () => latestEventProcessor.InitialiseWhenError();
			commandMessage = latestEventProcessor.GetCommandMessage (numberOfEvents);
			processCommandResponseAction = latestEventProcessor.ProcessLatestEventsReceivedAction;
			publishCommandErrorMessageAction = latestEventProcessor.PublishDeviceErrorAction;
			publishCommandExceptionAction = latestEventProcessor.PublishDeviceExceptionAction;
			latestMessage = new BluetoothLeMessage (numberOfEvents); 
			SendCommandToDevice (commandMessage);
			return latestEventProcessor.LatestEventsObservable;
		}

		public override void OnConnectionStateChange (BluetoothGatt gatt, GattStatus status, ProfileState newState) {
			base.OnConnectionStateChange (gatt, status, newState);
			// Status 133 is treated as a connection failure in any state. The handle is closed and
			// cleared, so a later Disconnect takes the null branch.
			if ((int)status == 133) {
				gatt.Close ();
				this.gatt = null;
				PublishGattStatusErrorNotification (status, "Error when connecting to device");
			} else if (BluetoothConnectionStatus == ConnectionStatus.Connecting && newState == ProfileState.Connected) {
				OnDeviceConnected (status);
			} else if (BluetoothConnectionStatus == ConnectionStatus.Disconnecting && newState == ProfileState.Disconnected) {
				OnDeviceDisconnected ();
			}
		}

		public override void OnServicesDiscovered (BluetoothGatt gatt, GattStatus status) {
			base.OnServicesDiscovered (gatt, status);
			if (status != GattStatus.Success) {
				PublishGattStatusErrorNotification (status, "Error when discovering services");
			} else if (!gatt.Services.Any (IsUartService)) {
				PublishErrorNotification ("Unable to find the UART service.");
			} else {
				GetHandlesToUartServices (gatt);
				PublishBluetoothActionCompleteNotification ();
			}
		}

		public override void OnCharacteristicWrite (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) {
			base.OnCharacteristicWrite (gatt, characteristic, status);
			if (status != GattStatus.Success) {
				PublishGattStatusErrorNotification (status, "Error when writing characteristic");
			} else {
				// After a successful write, tx notifications are enabled so that reply packets
				// reach OnCharacteristicChanged.
				RequestCommandResponse ();
			}
		}

		public override void OnCharacteristicChanged (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) {
			base.OnCharacteristicChanged(gatt, characteristic);
			try {
				// Packets build up until the message is complete. A complete message that fails
				// validation is dropped with neither a retry nor an error.
				latestMessage.AddPacket (characteristic.GetValue ());
				if (latestMessage.IsMessageComplete) {
					if(responseValidator.ValidateCommandResponse(latestMessage.Message)) {
						processCommandResponseAction(latestMessage.Message);
					}
				}
			} catch (Exception ex) {
				// Worked example: the first write makes the count 1. Failures at counts 1, 2 and 3
				// resend the command as writes 2, 3 and 4, and a failure at count 4 publishes the
				// exception, so there are at most four writes.
				if (timesCommandSent < 4) {
					initialiseBeforeCommandAction ();
					ResetLatestMessageWhenErrorOccursReadingCommandResponse ();
					SendCommandToDevice (commandMessage);
				} else {
					publishCommandExceptionAction (ex);
				}
			}
		} 

		private void ResetLatestMessageWhenErrorOccursReadingCommandResponse () {
			if (IsGetEventsCommand ()) {
				latestMessage = new BluetoothLeMessage (numberOfEventsToRetrieve);
			} else {
				latestMessage = new BluetoothLeMessage ();
			}
		}

		private void EnableTxNotifications() {
			// The descriptor is written only while the flag is clear. Disconnect clears it, so the
			// next connection enables notifications again.
			if (!isTxEnabled) {
				isTxEnabled = true;
				gatt.SetCharacteristicNotification (tx, true);
				BluetoothGattDescriptor descriptor = tx.GetDescriptor (CLIENT_UUID);
				descriptor.SetValue (BluetoothGattDescriptor.EnableNotificationValue.ToArray ());
				gatt.WriteDescriptor (descriptor);
			}
		}

		private void DisableTxNotifications() {
			if (isTxEnabled) {
				isTxEnabled = false;
			}
		}

		private void OnDeviceConnected (GattStatus gattStatus) {
			BluetoothConnectionStatus = ConnectionStatus.Connected;
			// The status becomes Connected even when gattStatus reports failure, and the error
			// then goes to the connect subscriber.
			if (gattStatus == GattStatus.Success) {
				if (!gatt.DiscoverServices ()) {
					PublishErrorNotification ("Unable to discover services.");
				}
			} else {
				PublishGattStatusErrorNotification (gattStatus, "Error when connecting to device");
			}
		}

		private void OnDeviceDisconnected() {
			gatt.Close();
			gatt = null;
			BluetoothConnectionStatus = ConnectionStatus.Disconnected;
			PublishBluetoothActionCompleteNotification ();
		}

		private void PublishBluetoothActionCompleteNotification () {
			bluetoothActionComplete.OnNext (new Unit ());
			bluetoothActionComplete.OnCompleted ();
		}

		private void PublishGattStatusErrorNotification (GattStatus statusToCheck, string errorMessage) {
			String exceptionMessage = String.Format("{0}: {1}", errorMessage, statusToCheck);
			PublishErrorNotification(exceptionMessage);
		}

		private void PublishErrorNotification(string exceptionMessage) {
			bluetoothActionComplete.OnError(GetBluetoothGattException(exceptionMessage));
		}

		private String GetGattErrorMessage(byte[] command) {
			// BitConverter.ToString gives hyphenated hex, for example {0x01, 0xAB} becomes
			// "01-AB".
			return "Error writing Gatt Characteristic: " + BitConverter.ToString (command);
		}

		private BluetoothGattException GetBluetoothGattException(string message) {
			return new BluetoothGattException (message);
		}

		private void GetHandlesToUartServices(BluetoothGatt gatt) {
			gattService = gatt.Services.First (IsUartService);
			tx = gattService.GetCharacteristic (TX_GUID);
			rx = gattService.GetCharacteristic (RX_GUID);
		}

		private bool IsUartService(BluetoothGattService service) {
			return service.Uuid.CompareTo (UART_GUID) == 0;
		}

		private bool IsGetEventsCommand() {
			// Worked example: a command whose byte at index 2 is 7 counts as a get-events command.
			// The message needs at least three bytes.
			return Convert.ToInt32 (commandMessage [DirectivePosition]) == EventDirective;
		}
	}

	public enum ConnectionStatus { Connecting, Connected, Disconnecting, Disconnected};

	public class BluetoothGattException : Exception {
		public BluetoothGattException(string message) : base(message) {
		}

		public BluetoothGattException(string message, Exception cause) : base (message, cause) {
		}
	}
}
