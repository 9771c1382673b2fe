using System;

namespace Finkit.ManicTime.Shared
{
	public sealed class Disposable : IDisposable
	{
		public static readonly IDisposable Empty = new Disposable(null);

		Action _dispose;

		public Disposable(Action dispose)
		{
			_dispose = dispose;
		}

		/// <summary>
		/// The action is cleared before it runs, so it runs at most once. A null action does
		/// nothing.
		/// </summary>
		public void Dispose()
		{
			var dispose = _dispose;
			_dispose = null;
			dispose?.Invoke();
		}
	}
}
