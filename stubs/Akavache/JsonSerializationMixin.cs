// Stand-in for Akavache's object extension methods. Each does its work when it is called and returns
// an observable that has done it: it gives the result, or the error, to whoever subscribes.
using System;
using Newtonsoft.Json;

namespace Akavache
{
	public static class JsonSerializationMixin
	{
		public static IObservable<ValueTuple> InsertObject<T>(this IBlobCache blobCache, string key, T value)
		{
			return Done(() => { blobCache.Insert(key, JsonConvert.SerializeObject(value)); return default(ValueTuple); });
		}

		public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key)
		{
			return Done(() => JsonConvert.DeserializeObject<T>(blobCache.Get(key)));
		}

		public static IObservable<ValueTuple> InvalidateObject<T>(this IBlobCache blobCache, string key)
		{
			return Done(() => { blobCache.Invalidate(key); return default(ValueTuple); });
		}

		static IObservable<T> Done<T>(Func<T> work)
		{
			try
			{
				return new CompletedObservable<T>(work(), null);
			}
			catch (Exception error)
			{
				return new CompletedObservable<T>(default(T), error);
			}
		}

		class CompletedObservable<T> : IObservable<T>, IDisposable
		{
			readonly T value;
			readonly Exception error;

			public CompletedObservable(T value, Exception error)
			{
				this.value = value;
				this.error = error;
			}

			public IDisposable Subscribe(IObserver<T> observer)
			{
				if (error != null)
				{
					observer.OnError(error);
					return this;
				}
				observer.OnNext(value);
				observer.OnCompleted();
				return this;
			}

			public void Dispose()
			{
			}
		}
	}
}
