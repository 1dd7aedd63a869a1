/*
 * Cloning copies link properties only when ImportedIzdelie is false or the destination link
 * carries LinkFlags.Readonly.
 */
using Calculation.Database;
using Calculation.Database.Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper : CloneHelper
    {
        protected override void CopyProperties(Link source, Link dest)
        {
            // The BaseLink cast runs only when ImportedIzdelie is true; when the condition fails,
            // dest keeps its current properties.
            if (!ImportedIzdelie || ((BaseLink)dest).FlagExist(LinkFlags.Readonly))
                base.CopyProperties(source, dest);
        }
    }
}
