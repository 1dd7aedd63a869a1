using System;
using System.Linq;

namespace Service.Pools {
	/// <summary>
	/// Provide base class for implement pools.
	/// </summary>
	/// <typeparam name="T">Object type that is pooled with this pool.</typeparam>
	public abstract class ObjectPoolBase<T> : IObjectPool<T> {
		/// <summary>
		/// Shared pool logic. Subclasses supply storage, and the factory creates and activates or
		/// deactivates objects. The pool has no upper bound: every Release adds an object.
		/// </summary>
		private PoolableObjectFactory<T> objectFactory;

		/// <inheritdoc/>
		public abstract int IdleObjects { get; }

		/// <summary>
		/// Create internal data container.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		protected abstract void CreateObjectContainer(int minCapacity);

		/// <summary>
		/// Attempts get object from data container.
		/// </summary>
		/// <param name="obj">The retrieved object.</param>
		/// <returns>True if object retrieved from data container; False if cannot retrieve object.</returns>
		protected abstract bool TryGetObject(out T obj);

		/// <summary>
		/// Put object in data container.
		/// </summary>
		/// <param name="obj">An object for put in container.</param>
		protected abstract void PutObject(T obj);

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPoolBase{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="objectFactory">The object factory that is used for create objects in pool.</param>
		public ObjectPoolBase(int minCapacity, PoolableObjectFactory<T> objectFactory) {
			// A negative minCapacity is rejected before the container is created. Zero means
			// nothing is prefilled.
			if (minCapacity < 0)
				throw new ArgumentOutOfRangeException("minCapacity");
			if (objectFactory == null)
				throw new ArgumentNullException("objectFactory");

			this.objectFactory = objectFactory;

			// Virtual calls from the constructor: CreateObjectContainer and PutObject run before
			// any derived constructor body, so overrides must not rely on state that body sets up.
			CreateObjectContainer(minCapacity);
			for (int i = 0; i < minCapacity; i++)
				PutObject(this.objectFactory.CreateObject());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectPoolBase{T}"/> class.
		/// </summary>
		/// <param name="minCapacity">Minimal capacity of pool.</param>
		/// <param name="createFunction">The function for create new objects.</param>
		public ObjectPoolBase(int minCapacity, Func<T> createFunction)
			: this(minCapacity, ObjectPoolServices.CreateObjectFactory<T>(createFunction)) {
		}

		/// <inheritdoc/>
		public T Allocate() {
			T allocatedObject;
			// ActivateObject runs on every handout, including objects just created; prefilled
			// objects are never deactivated first.
			if (TryGetObject(out allocatedObject)) {
				objectFactory.ActivateObject(allocatedObject);
				return allocatedObject;
			} else {
				// Add one default object to pool and try again.
				PutObject(objectFactory.CreateObject());
				return Allocate();
			}
		}

		/// <inheritdoc/>
		public void Release(T obj) {
			// Deactivation happens before the object becomes visible in the container, so no other
			// caller receives it half-reset. The same object released twice sits in the pool
			// twice.
			objectFactory.DeactivateObject(obj);
			PutObject(obj);
		}
	}
}
