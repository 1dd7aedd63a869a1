/*
 * Contract for running a find or replace operation through a find-replace manager.
 */
using Calculation.Controls.DataGrid;

namespace Calculation.Controls
{
    public interface IFind
    {        
        void Find(FindOperation oper, IxsafenFindReplaceManager manager);
    }
}
