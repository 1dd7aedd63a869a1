using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Service.Pools {
	/// <summary>
	/// Represents objects pool that are used <see cref="Stack{T}"/> as internal data container.
	/// </summary>
	/// <typeparam name="T">Object type that is pooled with this pool.</typeparam>
	public sealed class StackPool<T> : ObjectPoolBase<T> {
		/// <summary>
		/// LIFO storage, so the most recently released object is handed out first.
		/// </summary>
		private Stack<T> container;

		/// <summary>
		/// Initializes a new instance of the <see cref="StackPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="objectFactory">The object factory that is used for create objects in pool.</param>
		public StackPool(int minCapacity, PoolableObjectFactory<T> objectFactory)
			: base(minCapacity, objectFactory) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StackPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="createFunction">The function for create new objects.</param>
		public StackPool(int minCapacity, Func<T> createFunction)
			: base(minCapacity, createFunction) {
		}


		/// <inheritdoc/>
		protected override void CreateObjectContainer(int minCapacity) {
			// Same sizing rule as ListPool: minCapacity 3 gives capacity 6, and 0 gives 8.
			container = new Stack<T>(((minCapacity == 0) ? 8 : (minCapacity * 2)));
		}

		/// <inheritdoc/>
		protected override bool TryGetObject(out T obj) {
			if (container.Count != 0) {
				obj = container.Pop();
				return true;
			} else {
				obj = default(T);
				return false;
			}
		}

		/// <inheritdoc/>
		protected override void PutObject(T obj) {
			container.Push(obj);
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
