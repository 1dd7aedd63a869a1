using System;
using System.Diagnostics;

namespace Service.Pools {
	/// <summary>
	/// Represents the scope objects that "disposed" when the scope instance finalized.
	/// </summary>
	/// <typeparam name="T">Object type that is contained within the scope.</typeparam>
	public sealed class ObjectPoolScope<T> : IDisposable {
		/// <summary>
		/// Ties one allocated object to a using block, so disposing the scope returns the object to
		/// its pool.
		/// </summary>
		private IObjectPool<T> pool;
		private T allocatedObject;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPoolScope{T}"/> class.
		/// </summary>
		/// <param name="pool">The instance of pool.</param>
		/// <param name="allocatedObject">The object that is allocated in pool.</param>
		public ObjectPoolScope(IObjectPool<T> pool, T allocatedObject) {
			// A null pool is rejected because Dispose relies on pool being non-null to mean not
			// yet disposed.
			if (pool == null)
				throw new ArgumentNullException("pool");

			this.pool = pool;
			this.allocatedObject = allocatedObject;
		}

		/// <summary>
		/// Get object that contain this scope.
		/// </summary>
		public T Object {
			[DebuggerStepThrough]
			get {
				return allocatedObject;
			}
		}

		/// <inheritdoc/>
		public void Dispose() {
			// Clearing pool makes repeated Dispose calls harmless, releasing the object only once.
			// Object returns default afterwards.
			if (pool != null) {
				pool.Release(allocatedObject);
				pool = null;
				allocatedObject = default(T);
			}
		}

		/// <summary>
		/// Get the indication of this instance already disposed.
		/// </summary>
		public bool IsDisposed {
			[DebuggerStepThrough]
			get {
				return (pool == null);
			}
		}
	}
}
