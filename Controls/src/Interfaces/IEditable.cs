using Calculation.Database;

namespace Calculation.Interfaces
{
    /// <summary>
    /// An editor that can edit or view database objects of the types it is registered for.
    /// </summary>
    public interface IEditable
    {
        bool CanEdit(DBObject obj);

        void Edit(DBObject obj);

        bool CanView(DBObject obj);

        void View(DBObject obj);
    }
}
