using System;
using System.Diagnostics;

namespace Service.Pools {
	/// <summary>
	/// Represents the pool object that is synchronized access with wrapped pool instance.
	/// </summary>
	/// <typeparam name="T">Object type that is pooled in the pool.</typeparam>
	public sealed class ObjectPoolSyncWrapper<T> : IObjectPool<T> {
		/// <summary>
		/// Serializes every operation through one private lock object, which suits the
		/// unsynchronized List and Stack pools. Code that calls the pool returned by Unwrap
		/// bypasses the lock.
		/// </summary>
		private IObjectPool<T> pool;
		private object syncRoot;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPoolSyncWrapper{T}"/> class.
		/// </summary>
		/// <param name="pool">The pool instance.</param>
		public ObjectPoolSyncWrapper(IObjectPool<T> pool) {
			if (pool == null)
				throw new ArgumentNullException("pool");
			this.pool = pool;
			syncRoot = new object();
		}

		/// <summary>
		/// Get wrapped <see cref="IObjectPool{T}"/> instance that wrapped by this instance.
		/// </summary>
		/// <returns>Wrapped pool instance.</returns>
		public IObjectPool<T> Unwrap() {
			return pool;
		}

		/// <inheritdoc/>
		public T Allocate() {
			lock (syncRoot) {
				return pool.Allocate();
			}
		}

		/// <inheritdoc/>
		public void Release(T obj) {
			lock (syncRoot) {
				pool.Release(obj);
			}
		}

		/// <inheritdoc/>
		public int IdleObjects {
			[DebuggerStepThrough]
			get {
				lock (syncRoot) {
					return pool.IdleObjects;
				}
			}
		}
	}
}
