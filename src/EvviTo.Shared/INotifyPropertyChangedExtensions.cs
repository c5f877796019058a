/*
 * Offers extension methods that build PropertyListener objects for a notifier: creating one idle,
 * creating and subscribing in one step, and unsubscribing one again.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace EvviTo.Shared
{
    public static class INotifyPropertyChangedExtensions
    {
        public static PropertyListener<TProperty> AddPropertyListener<TProperty>(this INotifyPropertyChanged notifier, Expression<Func<TProperty>> propertyExpression, Action<TProperty> listener)
        {
            var propertyListener = CreatePropertyListener(notifier, propertyExpression, listener);
            propertyListener.Subscribe();
            return propertyListener;
        }

        public static PropertyListener<TProperty> CreatePropertyListener<TProperty>(this INotifyPropertyChanged notifier, Expression<Func<TProperty>> propertyExpression, Action<TProperty> listener)
        {
            return new PropertyListener<TProperty>(notifier, propertyExpression, listener);
        }

        /// <summary>
        /// Unsubscribes only when the listener was built for this same notifier, and never disposes
        /// it, so it can be subscribed again later. A null propertyListener throws
        /// NullReferenceException.
        /// </summary>
        public static void RemovePropertyListener<TProperty>(this INotifyPropertyChanged notifier, PropertyListener<TProperty> propertyListener)
        {
            if (Equals(propertyListener.Notifier, notifier))
                propertyListener.Unsubscribe();
        }
    }
}
