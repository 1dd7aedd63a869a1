using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Service.Pools {
	/// <summary>
	/// Represents an object pool that is used <see cref="ConcurrentBag{T}"/> as
	/// internal data container.
	/// </summary>
	/// <typeparam name="T">Object type that is pooled with this pool.</typeparam>
	public class ConcurrentBagPool<T> : ObjectPoolBase<T> {
		/// <summary>
		/// ConcurrentBag ignores minCapacity, and the order objects come back in is unspecified.
		/// </summary>
		private ConcurrentBag<T> container;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcurrentBagPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="objectFactory">The object factory that is used for create objects in pool.</param>
		public ConcurrentBagPool(int minCapacity, PoolableObjectFactory<T> objectFactory)
			: base(minCapacity, objectFactory) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConcurrentBagPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="createFunction">The function for create new objects.</param>
		public ConcurrentBagPool(int minCapacity, Func<T> createFunction)
			: base(minCapacity, createFunction) {
		}

		/// <inheritdoc/>
		protected override void CreateObjectContainer(int minCapacity) {
			// Called from the base constructor before this class's own constructor body runs, so
			// the container must be created here rather than in a field initializer that depends
			// on constructor state.
			container = new ConcurrentBag<T>();
		}

		/// <inheritdoc/>
		protected override bool TryGetObject(out T obj) {
			// Returns false on an empty bag, which makes the base Allocate create a new object.
			return container.TryTake(out obj);
		}

		/// <inheritdoc/>
		protected override void PutObject(T obj) {
			container.Add(obj);
		}

		/// <inheritdoc/>
		public override int IdleObjects {
			[DebuggerStepThrough]
			get {
				return container.Count;
			}
		}
	}
}
