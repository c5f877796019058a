/*
 * Shows error alerts and confirmation prompts whose answer arrives as an observable bool.
 */
using System;

namespace EvviTo.Shared {
	public interface IUserDialogService {
		void ShowErrorAlert(string errorMessage);
		IObservable<bool> ShowConfirmationAlert(string title, string message);
	}
}
