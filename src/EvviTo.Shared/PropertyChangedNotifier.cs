/*
 * Base class for bindable objects that raises PropertyChanged with the caller's property name,
 * which the compiler fills in when none is passed. If nothing is subscribed, nothing happens.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvviTo.Shared
{
	public abstract class PropertyChangedNotifier : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged([CallerMemberName]string propertyName = "")
			
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
