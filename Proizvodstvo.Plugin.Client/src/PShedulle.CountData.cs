/*
 * Defines a simple pair of a row and an integer count, both freely readable and writable, plus
 * text output that joins them; the PShedulle part declared here adds no members.
 */
using Calculation.Database;
using Alneza;
using Calculation.Forms;
using Calculation;
using Proizvodstvo;
using PartNamespace2;
using Proizvodstvo.Enums;
using System.Windows.Forms;
using Proizvodstvo.ObjectTypes;
using Controls;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {
    }

    internal class PsheduleCountData
    {
        int count = 0;
        Row obj = null;

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        public Row Obj
        {
            get { return obj; }
            set { obj = value; }
        }

        public override string ToString()
        {
            // Obj must be set before calling this; for a row whose text is X and a count of 3 it
            // returns "X  3", with two spaces.
            return Obj.ToString() + "  " + Count.ToString();
        }
    }
}
