using System;
using System.Linq;

namespace Service.Pools {
	/// <summary>
	/// Provides support class for object pools.
	/// </summary>
	public static class ObjectPoolServices {
		/// <summary>
		/// Create <see cref="PoolableObjectFactory{T}"/> instance from delegate.
		/// </summary>
		/// <typeparam name="T">The type for create.</typeparam>
		/// <param name="createFunction">The function for create new objects.</param>
		/// <returns><see cref="PoolableObjectFactory{T}"/> instance.</returns>
		public static PoolableObjectFactory<T> CreateObjectFactory<T>(Func<T> createFunction) {
			return new SimplePoolableObjectFactory<T>(createFunction);
		}

		/// <summary>
		/// Wraps the pool instance for synchronized access.
		/// </summary>
		/// <typeparam name="T">Object type that is pooled in the pool.</typeparam>
		/// <param name="pool">The pool insance that is wrapped.</param>
		/// <returns><see cref="ObjectPoolSyncWrapper{T}"/> instance that is wrapped the pool instance.</returns>
		public static IObjectPool<T> Synchronized<T>(this IObjectPool<T> pool) {
			if (pool == null)
				throw new ArgumentNullException("pool");
			// Each call wraps the pool with its own lock, so two wrappers around one pool do not
			// exclude each other.
			return new ObjectPoolSyncWrapper<T>(pool);
		}

		/// <summary>
		/// Allocate object from pool in scope.
		/// </summary>
		/// <typeparam name="T">Object type that is pooled in the pool.</typeparam>
		/// <param name="pool">The pool instance.</param>
		/// <returns><see cref="ObjectPoolScope{T}"/> that is contains the object allocated.</returns>
		public static ObjectPoolScope<T> AllocateInScope<T>(this IObjectPool<T> pool) {
			if (pool == null)
				throw new ArgumentNullException("pool");
			// Allocation happens before the scope exists. If the scope constructor threw, the
			// object would not be returned.
			T allocatedObject = pool.Allocate();
			return new ObjectPoolScope<T>(pool, allocatedObject);
		}
	}
}
