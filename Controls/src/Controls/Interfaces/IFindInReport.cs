/*
 * Contract for running a find or replace operation through a find-replace manager.
 */
namespace Calculation.Controls.Interfaces
{
    public interface IFindInReport
    {
        void Find(FindOperation oper, IxsafenFindReplaceManager manager);
    }
}
