namespace Service.Pools {
	/// <summary>
	/// Represents the base class for create poolable objects.
	/// </summary>
	/// <typeparam name="T">The type of objects to create.</typeparam>
	public abstract class PoolableObjectFactory<T> {
		/// <summary>
		/// Create new object.
		/// </summary>
		/// <returns>The newly created object.</returns>
		public abstract T CreateObject();

		/// <summary>
		/// Activate object before providing them to be rent by a thread.
		/// </summary>
		/// <param name="obj">The object being activated.</param>
		public virtual void ActivateObject(T obj) {
		}

		/// <summary>
		/// Deactivate object before be returned to the pool.
		/// </summary>
		/// <param name="obj">The object being deactivated.</param>
		public virtual void DeactivateObject(T obj) {
		}
	}
}
