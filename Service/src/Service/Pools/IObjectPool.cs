namespace Service.Pools
{
    /// <summary>
    /// A pool that hands out objects and takes them back.
    /// </summary>
    /// <typeparam name="T">Object type that is pooled.</typeparam>
    public interface IObjectPool<T>
    {
        /// <summary>
        /// Number of objects waiting in the pool.
        /// </summary>
        int IdleObjects { get; }

        T Allocate();

        void Release(T obj);
    }
}
