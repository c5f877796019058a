/*
 * Watches one property of an INotifyPropertyChanged object and passes its new value to a callback
 * whenever a change for that property name is raised. The name and a compiled reader are taken
 * from a lambda such as () => vm.Title. Subscribe and Unsubscribe attach and detach the handler,
 * and Dispose ends the listener for good.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;

namespace EvviTo.Shared
{
    [DebuggerStepThrough]
    public class PropertyListener<T> : IDisposable
    {
        bool disposed;
        public bool IsSubscribed { get; private set; }
        public INotifyPropertyChanged Notifier { get; private set; }

        private string PropertyName { get; set; }
        private Func<T> Reader { get; set; }
        private Action<T> Listener { get; set; }

        public PropertyListener(INotifyPropertyChanged notifier, Expression<Func<T>> propertyExpression, Action<T> listener)
        {
            Notifier = notifier;
            Listener = listener;

            // A lambda whose body is not a member access, such as () => a + b, throws
            // InvalidCastException here.
            var memberExpression = (MemberExpression)propertyExpression.Body;
            PropertyName = memberExpression.Member.Name;
            Reader = propertyExpression.Compile();
        }

        public void Subscribe()
        {
            if (disposed)
                throw new InvalidOperationException("Cannot subscribe property listener when disposed.");

            if (!IsSubscribed) {
                Notifier.PropertyChanged += Handle;
                IsSubscribed = true;
            }
        }

        public void Unsubscribe()
        {
            if (IsSubscribed) {
                IsSubscribed = false;
                Notifier.PropertyChanged -= Handle;
            }
        }

        public void Dispose()
        {
            if (!disposed) {
                Unsubscribe();
                Notifier = null;
                PropertyName = null;
                Reader = null;
                Listener = null;
                disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        void Handle(object sender, PropertyChangedEventArgs args)
        {
            // The value is read fresh through the compiled lambda, not from the sender, so it
            // reflects the object the lambda captured.
            if (args.PropertyName == PropertyName)
                Listener(Reader());
        }
    }
}
