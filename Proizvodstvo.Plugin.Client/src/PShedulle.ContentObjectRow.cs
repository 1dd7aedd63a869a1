/*
 * Adds a public read-write property that directly gets and sets the contentObjectRow field.
 */
using System.Windows.Forms;

using Calculation.Database;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : PartNamespace2.DBW_Schedule
    {
        public ContentObjectRow ContentObjectRow
        {
            get { return contentObjectRow; }
            // Assigns with no checks, so null or any row is stored as given.
            set { contentObjectRow = value; }
        }
    }
}
