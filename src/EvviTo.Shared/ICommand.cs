/*
 * Command contract with an execute action and a guard that can report changes.
 */
using System;

namespace EvviTo.Shared {
	public interface ICommand {
		event EventHandler CanExecuteChanged;
		bool CanExecute (object parameter);
		void Execute (object parameter);
	}
}
