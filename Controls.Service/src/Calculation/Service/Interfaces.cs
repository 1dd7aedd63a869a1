using System.Xml;

namespace Calculation.Service
{
    /// <summary>
    /// Save and Load work on the shared options document. IsDBOptions tells Options to use
    /// IDBOptions instead.
    /// </summary>
    public interface IOptions
    {
        void Save(XmlDocument doc);
        void Load(XmlDocument doc);
        bool IsDBOptions { get; }
    }
    /// <summary>
    /// Параметры которые сохраняю в базе данных
    /// </summary>
    public interface IDBOptions
    {
        void Save();
        void Load();
        IDBOptions Parent { get; }
    }
}
