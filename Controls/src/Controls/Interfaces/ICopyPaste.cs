/*
 * Contract for copying a database object and pasting it into a destination, with a check method
 * for each.
 */
using Calculation.Database;

namespace Calculation.Controls.Interfaces
{
    public interface ICopyPaste
    {
        bool CanCopy(DBObject obj);

        bool CanPaste(DBObject destination, DBObject obj);

        bool Copy(DBObject obj);

        bool Paste(DBObject destination, DBObject obj);
    }
}
