/*
 * Adapts a Func<T> into a pool factory: each CreateObject call invokes the delegate, and activate
 * and deactivate keep the base no-ops.
 */
using System;

namespace Service.Pools {
	internal sealed class SimplePoolableObjectFactory<T> : PoolableObjectFactory<T> {
		private Func<T> createFunction;

		public SimplePoolableObjectFactory(Func<T> createFunction) {
			if (createFunction == null)
				throw new ArgumentNullException("createFunction");
			this.createFunction = createFunction;
		}

		/// <inheritdoc/>
		public override T CreateObject() {
			return createFunction();
		}
	}
}
