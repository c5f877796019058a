/*
 * Shows Android alert dialogs for the shared dialog service. Every dialog is posted to the main
 * looper, so callers on any thread can use it. A confirmation returns an observable at once, and
 * the user's answer arrives later as one bool followed by completion.
 */
using System;
using Android.App;
using Android.Content;
using EvviTo.Shared;
using Android.OS;
using System.Reactive.Subjects;

namespace EvviTo.Android
{
	public class AndroidUserDialogService : UserDialogService
	{
		Context currentContext;

		public AndroidUserDialogService(Context currentContext)
		{
			this.currentContext = currentContext;
		}

		protected override void ShowPlatformSpecificAlert(string title, string message)
		{
			currentContext.InvokeOnMainThread(() => ShowAlert(title, message));
		}

		void ShowAlert(string title, string message)
		{
			var builder = new AlertDialog.Builder(currentContext);
			builder.SetTitle(title);
			builder.SetMessage(message);
			// The OK button has an empty handler because pressing it only closes the dialog.
			builder.SetPositiveButton(Resource.String.OK, (s, e) => {});
			builder.Create().Show();
		}

		protected override System.IObservable<bool> ShowPlatformSpecificConfirmationAlert(string title, string message)
		{
			// A plain Subject does not replay, so callers must subscribe before the user answers.
			var dialogSubject = new Subject<bool>();
			currentContext.InvokeOnMainThread(() => ShowConfirmationAlert(title, message, dialogSubject));
			return dialogSubject;
		}

		bool ShowConfirmationAlert(string title, string message, Subject<bool> dialogSubject)
		{
			var result = false;
			var builder = new AlertDialog.Builder(currentContext);
            builder.SetTitle(title);
			builder.SetMessage(message);

			builder.SetPositiveButton(Resource.String.OK, (s, e) => 
			{
				dialogSubject.OnNext(true);
				dialogSubject.OnCompleted();
			});

			builder.SetNegativeButton(Resource.String.No, (s, e) => 
			{
				dialogSubject.OnNext(false);
				dialogSubject.OnCompleted();
			});

			Dialog dialog = builder.Create();
			// Back or an outside touch cancels the dialog, and that is reported as false, so the
			// observable still completes.
			dialog.CancelEvent += (s, e) =>
			{
				dialogSubject.OnNext(false);
				dialogSubject.OnCompleted();
			};
            dialog.Show();

			return result;
		}
	}

	public static class ObjectExtensions
	{
    	public static void InvokeOnMainThread(this Java.Lang.Object o, Action action)
       {
    		// A Handler on the main looper queues the action on the UI thread. The call returns
    		// without waiting for the action to run.
    		using(var h = new Handler(Looper.MainLooper))
    			h.Post(action);
    	}
    }
}
