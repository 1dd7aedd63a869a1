/*
 * Contract supplying a list of custom document-creation commands.
 */
using System.Collections.Generic;

namespace Calculation.Controls.Interfaces
{
    public interface ICustomCreateDocuments
    {
        List<ICustomCreateDocument> GetDocuments();
    }
}
