/*
 * Wires Android widgets to view-model setters, commands and properties, and records each
 * subscription so that one Dispose detaches them all. Text edits push into a setter, and button
 * clicks execute a command. CanExecuteChanged toggles the button's enabled state, and a loading
 * button follows the view model's IsCallingServer. EvviToFragment creates one binder per fragment
 * and disposes it in OnDestroy. This drops the handlers that long-lived commands and view models
 * hold on the views.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using EvviTo.Shared;
using Android.Text;

namespace EvviTo.Android
{
	public class AndroidViewBinder : IDisposable
	{
		/// <summary>
		/// These are keyed by view, and Dictionary.Add throws on a duplicate key, so each text view
		/// or button can be bound only once per binder.
		/// </summary>
		Dictionary<TextView, EventHandler<TextChangedEventArgs>> textViewEventHandlers = new Dictionary<TextView, EventHandler<TextChangedEventArgs>>();
		Dictionary<Button, EventHandler> buttonClickEventHandlers = new Dictionary<Button, EventHandler>();
		/// <summary>
		/// One command or view model can serve several buttons, so these map to lists of handlers.
		/// </summary>
		Dictionary<ICommand, List<EventHandler>> canExecuteEventHandlers = new Dictionary<ICommand, List<EventHandler>>();
		Dictionary<ViewModelBase, List<PropertyListener<bool>>> booleanPropertyListeners = new Dictionary<ViewModelBase, List<PropertyListener<bool>>>();

		bool disposed = false;

		public void BindTextFieldToProperty(EditText textView, Action<string> setProperty, string accessibilityDescription)
		{
			// e.Text holds the full current text, so the setter always gets the whole field and
			// not just the edited part.
			EventHandler<TextChangedEventArgs> handler = (s, e) => setProperty(e.Text.ToString());
			textView.TextChanged += handler;
			textView.ContentDescription = accessibilityDescription;

			StoreHandlerForDisposal(textView, handler);
		}

		public void BindButtonToCommand(Button button, ICommand command, string accessibilityDescription)
		{
			BindButtonClickToCommandExecute(button, command);
			button.ContentDescription = accessibilityDescription;
            
			// The enabled state is set before subscribing because CanExecuteChanged only reports
			// later changes.
			SetButtonEnabledInitialState(button, command);
			BindButtonEnabledToCommandCanExecute(button, command);
		}

		public void BindLoadingButtonToCommand(Controls.Buttons.LoadingButton button, ProgressBar loadingProgressBar, ICommand command, ViewModelBase vm, string accessibilityDescription)
		{
			// The progress bar is attached before the loading state is first set, so the button
			// can drive it from the start.
			button.ActivityProgressBar = loadingProgressBar;

			BindButtonToCommand(button, command, accessibilityDescription);
			SetButtonLoadingInitialState(button, vm);
			BindButtonLoadingToIsCallingServerProperty(button, vm);
		}

		void BindButtonClickToCommandExecute(Button button, ICommand command)
		{
			// Commands here take no parameter, so null is passed to both Execute and CanExecute.
			EventHandler handler = (s, e) => command.Execute(null);
			button.Click += handler;

			StoreViewHandlerForDisposal(button, handler);
		}

		void BindButtonEnabledToCommandCanExecute(Button button, ICommand command)
		{
			EventHandler canExecuteHandler = (s, e) => button.Enabled = command.CanExecute(null);
			command.CanExecuteChanged += canExecuteHandler;

			StoreCanExecuteHandlerForDisposal(command, canExecuteHandler);
		}

		void BindButtonLoadingToIsCallingServerProperty(Controls.Buttons.LoadingButton button, ViewModelBase vm)
		{
			// The listener is kept so that Dispose can remove it from the view model.
			var canExecuteChangedListener = vm.AddPropertyListener(() => vm.IsCallingServer, (s) => 
        	{
				button.Loading = vm.IsCallingServer;
			});

			StorePropertyListenerForDisposal(vm, canExecuteChangedListener);
		}

		void SetButtonEnabledInitialState(Button button, ICommand command)
		{
			button.Enabled = command.CanExecute(null);
		}

		void SetButtonLoadingInitialState(Controls.Buttons.LoadingButton button, ViewModelBase vm)
		{
			button.Loading = vm.IsCallingServer;
		}

		void StoreViewHandlerForDisposal(Button button, EventHandler handler)
		{
			buttonClickEventHandlers.Add(button, handler);
		}

		void StoreHandlerForDisposal(TextView textView, EventHandler<TextChangedEventArgs> handler)
		{
			textViewEventHandlers.Add(textView, handler);
		}

		void StorePropertyListenerForDisposal(ViewModelBase vm, PropertyListener<bool> propertyListener)
		{
			// The list is created on the first listener for a view model, and later listeners are
			// appended to it.
			if (!booleanPropertyListeners.ContainsKey(vm))
			{
				var listeners = new List<PropertyListener<bool>>();
				booleanPropertyListeners.Add(vm, listeners);
			}

			booleanPropertyListeners[vm].Add(propertyListener);
		}

		void StoreCanExecuteHandlerForDisposal(ICommand command, EventHandler canExecuteHandler)
		{
			if (!canExecuteEventHandlers.ContainsKey(command))
			{
				var handlers = new List<EventHandler>();
				canExecuteEventHandlers.Add(command, handlers);
			}

			canExecuteEventHandlers[command].Add(canExecuteHandler);
		}

		/// <summary>
		/// The dictionaries are not cleared after unsubscribing. The disposed flag is what stops a
		/// second run.
		/// </summary>
		void UnsubscribeEventHanders()
		{
			foreach(var pair in textViewEventHandlers)
			{
				pair.Key.TextChanged -= pair.Value;
			}

			foreach(var pair in buttonClickEventHandlers)
			{
				pair.Key.Click -= pair.Value;
			}

			foreach(var pair in canExecuteEventHandlers)
			{
				foreach(var handler in canExecuteEventHandlers[pair.Key])
				{
					pair.Key.CanExecuteChanged -= handler;	
				}
			}

			foreach(var pair in booleanPropertyListeners)
			{
				foreach(var propertyListener in booleanPropertyListeners[pair.Key])
				{
					pair.Key.RemovePropertyListener(propertyListener);	
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only a call with disposing set to true unsubscribes, and the flag makes repeated
			// Dispose calls do nothing.
			if (!disposed)
			{
				if (disposing)
				{
					UnsubscribeEventHanders();	
				}
				disposed = true;
			}
		}
	}
}
