/*
 * Wraps an element with properties by handing it unchanged to the base constructor.
 */
using PartNamespace2;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    public class POperOptions : DBW_OperOptions
    {
        public POperOptions(IElementWithProperties elem)
            : base(elem)
        {
        }
    }
}
