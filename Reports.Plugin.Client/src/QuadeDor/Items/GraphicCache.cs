using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuadeDor.Items
{
    /// <summary>
    /// Pens, brushes and fonts made once for one painting pass and disposed with it.
    /// </summary>
    public class GraphicCache : IDisposable
    {
        private Dictionary<object, IDisposable> items = new Dictionary<object, IDisposable>();

        public Brush GetBrush(Color color)
        {
            return Get(color, () => new SolidBrush(color));
        }

        private T Get<T>(object key, Func<T> create) where T : IDisposable
        {
            IDisposable value;
            if (!items.TryGetValue(key, out value))
                items[key] = value = create();
            return (T)value;
        }

        public void Dispose()
        {
            foreach (var item in items.Values) item.Dispose();
            items.Clear();
        }
    }
}
