/*
 * Finds the counterpart of an izdelie row in allizdelie, first by a ParentIzdelie link to its
 * ObjectId, then by an equal Code or else Description together with an equal NomerVersion.
 */
using Calculation.Database.Service;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ZakazCloneHelper : CloneHelper
    {
        public Row FindClonedIzdelie(Row izdelie)
        {
            // ParentIzdelie maps straight to UpdatingIzdelie once that is set, so no search is
            // done.
            if (izdelie == ParentIzdelie && UpdatingIzdelie != Row.Empty)
                return UpdatingIzdelie;
            Row result = null;
            Row result2 = null;
            // A row that links back through ParentIzdelie is taken as the match regardless of
            // version.
            result = this.allizdelie.Find((DBObject x) => (x as IElementWithProperties).GetLinkValue("ParentIzdelie") == izdelie.ObjectId) as Row;
            if (result != null)
            {
                result2 = result;
            }
            else
            {
                // Description is tried only when Code is empty; with both empty, nothing matches
                // and null is returned.
                if (((dynamic)izdelie).Code != "")
                {
                    result = (this.allizdelie.Find((DBObject x) => ((dynamic)x).Code == ((dynamic)izdelie).Code) as Row);
                    result2 = (this.allizdelie.Find((DBObject x) => ((dynamic)x).Code == ((dynamic)izdelie).Code && ((dynamic)x).NomerVersion == ((dynamic)izdelie).NomerVersion) as Row);
                }
                else if (((dynamic)izdelie).Description != "")
                {
                    result = (this.allizdelie.Find((DBObject x) => ((dynamic)x).Description == ((dynamic)izdelie).Description) as Row);
                    result2 = (this.allizdelie.Find((DBObject x) => ((dynamic)x).Description == ((dynamic)izdelie).Description && ((dynamic)x).NomerVersion == ((dynamic)izdelie).NomerVersion) as Row);
                }
            }
            if (result != null)
            {
                // A Code or Description match with another NomerVersion is stored in rows under
                // the source ObjectId, and null is returned instead.
                if (result2 == null)
                {
                    rows[izdelie.ObjectId] = result;
                    return null;
                }
                return result2;
            }
            return null;
        }
    }
}
