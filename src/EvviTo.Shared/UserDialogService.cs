/*
 * Gives shared code a platform-neutral alert API. Error alerts always get the title Error, and
 * each platform subclass supplies the actual alert and confirmation dialogs.
 */
using System;
using System.Reactive.Linq;

namespace EvviTo.Shared
{
    public abstract class UserDialogService : IUserDialogService
    {
        protected UserDialogService()
        {
        }

        public void ShowErrorAlert(string errorMessage)
        {
            ShowPlatformSpecificAlert("Error", errorMessage);
        }

        public IObservable<bool> ShowConfirmationAlert(string title, string message)
        {
            return ShowPlatformSpecificConfirmationAlert(title, message);
        }

        protected abstract void ShowPlatformSpecificAlert(string title, string errorMessage);

        /// <summary>
        /// ShowConfirmationAlert passes whatever the subclass returns back to its caller unchanged.
        /// </summary>
        protected abstract IObservable<bool> ShowPlatformSpecificConfirmationAlert(string title, string message);
    }
}
