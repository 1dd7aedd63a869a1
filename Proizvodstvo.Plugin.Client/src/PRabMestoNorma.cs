/*
 * Passes the element straight to its base class and adds no members.
 */
using Calculation.Database;
using PartNamespace2;

namespace Proizvodstvo.Plugin.Client
{
    public class PRabMestoNorma: DBW_RabMestoNorma
    {
        public PRabMestoNorma(IElementWithProperties elem)
            : base(elem)
        {
        }
    }
}
