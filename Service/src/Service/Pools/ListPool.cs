using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Service.Pools {
	/// <summary>
	/// Represents object pool that is used <see cref="List{T}"/> as internal
	/// data container.
	/// </summary>
	/// <typeparam name="T">Object type that is pooled with this pool.</typeparam>
	public sealed class ListPool<T> : ObjectPoolBase<T> {
		/// <summary>
		/// A List used as a LIFO store: objects are taken from the end, so the most recently
		/// released object is reused first.
		/// </summary>
		private List<T> container;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="objectFactory">The object factory that is used for create objects in pool.</param>
		public ListPool(int minCapacity, PoolableObjectFactory<T> objectFactory)
			: base(minCapacity, objectFactory) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ListPool{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="createFunction">The function for create new objects.</param>
		public ListPool(int minCapacity, Func<T> createFunction)
			: base(minCapacity, createFunction) {
		}

		/// <inheritdoc/>
		protected override void CreateObjectContainer(int minCapacity) {
			// Preallocates twice minCapacity to leave room for releases beyond the prefilled
			// count. For example, minCapacity 5 gives capacity 10, and 0 falls back to 8.
			container = new List<T>(((minCapacity == 0) ? 8 : (minCapacity * 2)));
		}

		/// <inheritdoc/>
		protected override bool TryGetObject(out T obj) {
			// Removing the last element avoids shifting the list, and an index of -1 means the
			// list is empty.
			int index = (container.Count - 1);
			if (index >= 0) {
				obj = container[index]; container.RemoveAt(index);
				return true;
			} else
				obj = default(T);
			return false;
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
